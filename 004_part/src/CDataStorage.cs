/*
 * Keeps a fixed set of numbered entries, each a byte array spread over a linked chain of
 * fixed-size blocks, and stores them in a file or stream with a fixed layout: a table of 16-byte
 * headers, then block slots starting at an offset rounded up to the raw block size. Writing maps
 * an entry id to its header, reuses the header's chain and takes free blocks by index when it
 * needs more. Dirty flags packed into the size words let Save write only changed headers and
 * blocks. Load follows each header's chain, checks per-block and whole-entry checksums, and
 * empties entries that fail. One reentrant mutex guards all state, and block allocation asserts
 * that Load has run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;

/// <summary>
/// Header i sits at byte i * HEADER_SIZE, and block i at m_BlocksBegin + i * m_BlockDataSizeRaw, so
/// any header or block can be rewritten in place without touching the others.
/// </summary>
public class CDataStorage
{

    /// <summary>
    /// Four ints per header, in this order: data size word (with the dirty flag), start block
    /// index, version, checksum.
    /// </summary>
    const int HEADER_SIZE = 16;
    /// <summary>
    /// Three ints ahead of each block's data: used size word (with dirty and free flags), checksum,
    /// next block index.
    /// </summary>
    const int BLOCK_HEADER_SIZE = 12;



    /// <summary>
    /// Length of m_Blocks; fixed after Init.
    /// </summary>
    int m_NumBlocks;

    /// <summary>
    /// Number of entry ids, which is the length of m_Headers and the number of header slots at the
    /// start of the file.
    /// </summary>
    int m_NumBlockIds;

    /// <summary>
    /// Payload bytes per block: the raw block size minus BLOCK_HEADER_SIZE.
    /// </summary>
    int m_BlockDataSize;

    /// <summary>
    /// CDataBlockHeader Size + m_BlockDataSize;
    /// </summary>
    int m_BlockDataSizeRaw;

    /// <summary>
    /// Set by Load; GetEmptyBlockIdx asserts it, so blocks can only be handed out after a Load.
    /// </summary>
    bool m_IsLoaded = false;

    /// <summary>
    /// Byte offset of block 0: the header table size rounded up to a multiple of the raw block
    /// size.
    /// </summary>
    int m_BlocksBegin;

    /// <summary>
    /// Mutex is reentrant for its owning thread, so public methods that take it can call each
    /// other, and LogError can call PrintUsageStatistics while the lock is held.
    /// </summary>
    Mutex m_Mutex;



    /// <summary>
    /// One fixed-size block of an entry's chain; m_NextBlockIdx links it to the next block, and -1
    /// ends the chain.
    /// </summary>
    private class CDataBlock
    {
        /// <summary>
        /// Packs the payload length (bits 0 to 27) with the free flag (0x20000000) and the dirty
        /// flag (0x40000000); it is written to disk as one raw word.
        /// </summary>
        int m_UsedSize = 0;
        internal int m_Crc;
        /// <summary>
        /// Index into m_Blocks of the next block in the chain; any negative value stops the walks
        /// in Load, Save and ReadDataBlock.
        /// </summary>
        internal int m_NextBlockIdx = 0;
        /// <summary>
        /// Holds m_BlockDataSize bytes once allocated; only the first UsedSize bytes count.
        /// </summary>
        internal byte[] m_Data;

        /// <summary>
        /// A new block is free and dirty, with no next block; m_Data stays null until CopyFromArray
        /// or FromStream allocates it.
        /// </summary>
        internal CDataBlock()
        {
            m_NextBlockIdx = -1;
            IsFree = true;
            IsDirty = true;
        }

        internal int UsedSize
        {
            get
            {
                // Masks off bits 28 to 31, so the flags never show in the size. Example: raw
                // 0x40000010 (dirty, 16 bytes) reads back as 16.
                return m_UsedSize & ~((((0xFF))) << 28);
            }
            set
            {
                // Keeps the dirty and free bits of the old word and ORs in the new size; the size
                // must fit below bit 28, or it spills into the flag bits.
                m_UsedSize = value | (m_UsedSize & 0x60000000) ; //Copy the flags to the new value
            }
        }

        internal bool IsDirty
        {
            get
            {
                return (m_UsedSize & 0x40000000) != 0;
            }
            set
            {
                if (value == true)
                {
                    m_UsedSize = m_UsedSize | 0x40000000;
                }
                else
                {
                    m_UsedSize = m_UsedSize & ~0x40000000;
                }
            }
        }

        internal bool IsFree
        {
            get
            {
                return (m_UsedSize & 0x20000000) != 0;
            }
            set
            {
                if (value == true)
                {
                    m_UsedSize = m_UsedSize | 0x20000000;
                }
                else
                {
                    m_UsedSize = m_UsedSize & ~0x20000000;
                }
            }
        }

        /// <summary>
        /// Writes the raw size word with its flags, then only UsedSize payload bytes; the rest of
        /// the block's slot in the stream is not written.
        /// </summary>
        internal void ToStream(Stream _Stream)
        {
            _Stream.Write(BitConverter.GetBytes(m_UsedSize), 0, sizeof(int));
            _Stream.Write(BitConverter.GetBytes(m_Crc), 0, sizeof(int));
            _Stream.Write(BitConverter.GetBytes(m_NextBlockIdx), 0, sizeof(int));

            if (UsedSize > 0)
            {
                _Stream.Write(m_Data, 0, UsedSize);
            }
        }

        /// <summary>
        /// Reads one block at the stream's current position; the caller seeks there first.
        /// </summary>
        internal static CDataBlock FromStream(Stream _Stream, int _BlockDataSize)
        {
            CDataBlock NewBlock = new CDataBlock();

            byte[] Buffer = new byte[BLOCK_HEADER_SIZE];
            // On a short header read the default block comes back: free, dirty, with no data
            // array.
            if (_Stream.Read(Buffer, 0, BLOCK_HEADER_SIZE) == BLOCK_HEADER_SIZE)
            {
                NewBlock.m_UsedSize = BitConverter.ToInt32(Buffer, 0);
                NewBlock.m_Crc = BitConverter.ToInt32(Buffer, 4);
                NewBlock.m_NextBlockIdx = BitConverter.ToInt32(Buffer, 8);

                // A block that is not filled to capacity has to be the last in its chain, so a
                // link stored in such a block is dropped. The test uses the raw word, flag bits
                // included.
                if (NewBlock.m_UsedSize < _BlockDataSize && NewBlock.m_NextBlockIdx != -1)
                {
                    sLogError("Block Used Size smaller than block capacity, but there is still a next block marked! m_UsedSize: " + NewBlock.m_UsedSize + " m_NextBlockIdx: " + NewBlock.m_NextBlockIdx + " m_Crc: " + NewBlock.m_Crc + " Correcting next block to -1");
                    NewBlock.m_NextBlockIdx = -1;
                }

                // The array always gets full capacity, even when fewer bytes are read, so later
                // writes into the block never need to grow it.
                NewBlock.m_Data = new byte[_BlockDataSize];
                if (NewBlock.UsedSize > 0)
                {
                    if (_Stream.Read(NewBlock.m_Data, 0, NewBlock.UsedSize) != NewBlock.UsedSize)
                    {
                        sLogError("Error creating CDataBlock");
                    }
                }
            }

            return NewBlock;
        }


        /// <summary>
        /// Fills this block from _Data starting at _Offset and returns the offset just past the
        /// bytes taken, so WriteDataBlock can pass it on to the next block in the chain.
        /// </summary>
        internal int CopyFromArray(byte[] _Data, int _Offset, int _BlockDataSize)
        {
            if (m_Data == null)
            {
                m_Data = new byte[_BlockDataSize];
            }

            // Takes whatever remains, up to one block. Example: capacity 8180, 20000 bytes, offset
            // 16360 gives 3640 bytes and returns 20000.
            int SizeToCopy = (int)Math.Min(_Data.Length - _Offset, _BlockDataSize);

            UsedSize = SizeToCopy;

            System.Buffer.BlockCopy(_Data, _Offset, m_Data, 0, SizeToCopy);

            // The block only turns dirty when the checksum of its new bytes differs from the old
            // one, so rewriting identical data leaves it out of the next Save.
            int OldCrc = m_Crc;
            m_Crc = (int)CChecksumCalculator.Instance.ComputeChecksum(m_Data, UsedSize);
            if (OldCrc != m_Crc)
                IsDirty = true;

            _Offset += SizeToCopy;

            return _Offset;
        }


        /// <summary>
        /// Copies at most the UsedSize bytes the block holds, as far as _Data has room, and sets
        /// UsedSize to the number of bytes copied.
        /// </summary>
        internal int CopyToArray(byte[] _Data, int _Offset, int _BlockDataSize)
        {
            int NrBytesToCopy = (int)Math.Min(_Data.Length - _Offset, UsedSize);

            UsedSize = NrBytesToCopy; 

            if (NrBytesToCopy == 0)
                return _Offset;

            System.Buffer.BlockCopy(m_Data, 0, _Data, _Offset, NrBytesToCopy);

            _Offset += NrBytesToCopy;

            return _Offset;
        }

        /// <summary>
        /// Puts the block back to the state of a new block, keeping its data array but zeroing it.
        /// </summary>
        internal void Clear()
        {
            m_NextBlockIdx = -1;
            UsedSize = 0;
            IsFree = true;
            IsDirty = true;
            m_Crc = 0;
            if (m_Data != null)
            {
                for (int i = 0; i < m_Data.Length; i++)
                {
                    m_Data[i] = 0;
                }
            }
        }
    }


    /// <summary>
    /// Directory entry for one id: the start of its block chain, the total byte length, a version
    /// number and a checksum over the whole entry.
    /// </summary>
    class CDataHeader
    {
        /// <summary>
        /// Index of the first block in m_Blocks; -1 means the entry has no chain yet.
        /// </summary>
        public int m_StartBlockIdx;
        /// <summary>
        /// Holds the entry length plus the dirty flag 0x40000000, written to disk as one word.
        /// </summary>
        int m_DataSize = 0;
        public int m_Version;
        /// <summary>
        /// Checksum over all DataSize bytes of the entry, unlike the per-block checksums.
        /// </summary>
        public int m_Crc;

        internal CDataHeader()
        {
            m_StartBlockIdx = -1;
            m_DataSize = 0;
            IsDirty = true;
        }

        internal int DataSize
        {
            get
            {
                // Clears only the dirty bit, so DataSize is the plain byte count.
                return m_DataSize & ~0x40000000;
            }
            set
            {
                // Keeps the dirty bit of the old word while setting the new length.
                m_DataSize = value | (m_DataSize & 0x40000000); //Copy the flags to the new value
            }
        }

        internal bool IsDirty
        {
            get
            {
                return (m_DataSize & 0x40000000) != 0;
            }
            set
            {
                if (value == true)
                {
                    m_DataSize = m_DataSize | 0x40000000;
                }
                else
                {
                    m_DataSize = m_DataSize & ~0x40000000;
                }
            }
        }


        /// <summary>
        /// Writes the raw size word; Save clears IsDirty before calling this, so the stored word
        /// carries no dirty bit.
        /// </summary>
        internal void ToStream(Stream _Stream)
        {
            _Stream.Write(BitConverter.GetBytes(m_DataSize), 0, sizeof(int));
            _Stream.Write(BitConverter.GetBytes(m_StartBlockIdx), 0, sizeof(int));
            _Stream.Write(BitConverter.GetBytes(m_Version), 0, sizeof(int));
            _Stream.Write(BitConverter.GetBytes(m_Crc), 0, sizeof(int));
        }

        /// <summary>
        /// Reads 16 bytes at the current position; on a short read the header keeps its defaults
        /// (no start block, dirty).
        /// </summary>
        internal static CDataHeader FromStream(Stream _Stream)
        {
            CDataHeader NewStorageDebug = new CDataHeader();

            byte[] Buffer = new byte[HEADER_SIZE];
            if (_Stream.Read(Buffer, 0, HEADER_SIZE) == HEADER_SIZE)
            {
                NewStorageDebug.m_DataSize= BitConverter.ToInt32(Buffer, 0);
                NewStorageDebug.m_StartBlockIdx = BitConverter.ToInt32(Buffer, 4);
                NewStorageDebug.m_Version = BitConverter.ToInt32(Buffer, 8);
                NewStorageDebug.m_Crc = BitConverter.ToInt32(Buffer, 12);
            }

            return NewStorageDebug;
        }

        /// <summary>
        /// Empties the entry and marks it dirty so the next Save writes it; m_Version is left as it
        /// was.
        /// </summary>
        internal void Clear()
        {
            m_StartBlockIdx = -1;
            m_DataSize = 0;
            IsDirty = true;
            m_Crc = 0;
        }
    }





    /// <summary>
    /// All blocks, indexed by the numbers stored in headers and in m_NextBlockIdx.
    /// </summary>
    CDataBlock[] m_Blocks;

    /// <summary>
    /// One header per entry id; the id is the index into this array.
    /// </summary>
    CDataHeader[] m_Headers;






    /// <summary>
    /// Defaults: raw block size 8192, 128 blocks, 32 ids. That gives 8180 payload bytes per block
    /// and blocks starting at byte 8192.
    /// </summary>
    public CDataStorage()
    {
        m_Mutex = new Mutex();
        Init(8192, 128, 32);
    }


    /// <summary>
    /// The arguments are passed on to Init in a different order; Init takes the raw block size
    /// first.
    /// </summary>
    public CDataStorage(int _NumBlocks, int _NumBlockIds, int _RawBlockSize)
    {
        m_Mutex = new Mutex();
        Init(_RawBlockSize, _NumBlocks, _NumBlockIds);
    }

    
    /// <summary>
    /// Sets the sizes and replaces all headers and blocks with empty ones, so any loaded data is
    /// dropped and Load is needed again.
    /// </summary>
    private void Init(int _RawBlockSize, int _NumBlocks, int _NumBlockIds)
    {
        m_Mutex.WaitOne();
        try
        {
            m_IsLoaded = false;
            m_BlockDataSizeRaw = _RawBlockSize;

            m_NumBlocks = _NumBlocks;

            /* we have userdefined number of headers with fixed size */
            m_NumBlockIds = _NumBlockIds;


            m_BlockDataSize = m_BlockDataSizeRaw - BLOCK_HEADER_SIZE;
            // Adding the raw size minus one before the mask below rounds up to the next multiple.
            // This only works as rounding when the raw block size is a power of two.
            m_BlocksBegin = (m_NumBlockIds * HEADER_SIZE + (m_BlockDataSizeRaw - 1));
            // Example with defaults: 32 * 16 = 512, plus 8191 gives 8703; masking with ~8191 gives
            // 8192.
            m_BlocksBegin = (m_BlocksBegin & ~(m_BlockDataSizeRaw - 1));


            // Every block and header starts free, with no chain and dirty.
            m_Blocks = new CDataBlock[m_NumBlocks];
            m_Headers = new CDataHeader[m_NumBlockIds];

            for (int i = 0; i < m_NumBlockIds; i++)
            {
                m_Headers[i] = new CDataHeader();
            }

            for (int i = 0; i < m_NumBlocks; i++)
            {
                m_Blocks[i] = new CDataBlock();
            }

            string LogString = "CDataSave Init()\n";
            LogString += "Settings:\n";
            LogString += "Max:\t\t" + m_NumBlockIds + " BlockIds\n";
            LogString += "Max:\t\t" + m_NumBlocks + " Blocks with " + m_BlockDataSize + "Bytes\n";
            LogString += "Max netto capacity:\t" + m_NumBlocks * m_BlockDataSize + "Bytes (" + (m_NumBlocks * m_BlockDataSize) / 1024 + "kByte) \n";
            LogString += "Max savegame size:\t" + (m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) + "Bytes (" + (m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) / 1024 + "kBytes";
            Log(LogString);
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// With OpenOrCreate a missing file is created, and loading an empty stream leaves all entries
    /// empty.
    /// </summary>
    public bool[] Load(string _Filename)
    {
		return Load(_Filename, FileMode.OpenOrCreate);
    }

    public bool[] Load(string _Filename, FileMode _FileMode)
    {
        m_Mutex.WaitOne();
        Stream datastream = null;
        try
        {
            // Read-only access is enough, because Load(Stream) only reads and seeks.
            datastream = new FileStream(_Filename, _FileMode, FileAccess.Read);
            if (datastream != null)
            {
                return Load(datastream);
            }
        }
        catch (Exception e)
        {
            if (_Filename == null)
            {
                _Filename = "null";
            }
            var message = "Error opening file: " + _Filename + ":" + e.ToString();
            CDralaviaDebug.LogError(message);
        }
        finally
        {
            if (datastream != null)
            {
                datastream.Close();
            }
            m_Mutex.ReleaseMutex();
        }
        // Null tells callers the file could not be opened or read; otherwise the array from
        // Load(Stream) is returned, with one flag per entry.
        return null;
    }





    public void PrintUsageStatistics()
    {
        Log(GetUsageStatistics());
    }

    
    /// <summary>
    /// Walks all headers and blocks under the lock and builds a text report; LogError appends this
    /// report to every error.
    /// </summary>
    public String GetUsageStatistics()
    {
        m_Mutex.WaitOne();
        try
        {
            String ResultString = "";
            int UsedIds = 0;
            int FreeBlocks = 0;
            int UsedBlocks = 0;
            int StoredBytes = 0;

            ResultString += "CDataStorage Statistics:\n";
            ResultString += "Headers:\n";
            for (int i = 0; i < m_Headers.Length; i++)
            {
                if (m_Headers[i].m_StartBlockIdx >= 0)
                {
                    UsedIds++;
                }

                // DataSize has the dirty flag masked off, so the sum counts payload bytes only.
                StoredBytes += m_Headers[i].DataSize;
                ResultString += "HeaderId: " + i + " DataSize: " + m_Headers[i].DataSize + " CRC: " + m_Headers[i].m_Crc + " StartBlock: " + m_Headers[i].m_StartBlockIdx + "\n";
            }

            ResultString += "\nBlocks:\n";
            for (int i = 0; i < m_Blocks.Length; i++)
            {
                // Blocks with no payload are left out of the list and the counts, even if they are
                // part of a chain.
                if (m_Blocks[i].UsedSize > 0)
                {
                    // A block filled to capacity is counted in FreeBlocks, which the summary line
                    // reports as full; any other non-empty block counts as partly used.
                    if (m_Blocks[i].UsedSize == m_BlockDataSize)
                    {
                        FreeBlocks++;
                    }
                    else
                    {
                        UsedBlocks++;
                    }

                    if (m_Blocks[i].m_NextBlockIdx != -1)
                        ResultString += "BlockId: " + i + " DataSize: " + m_Blocks[i].UsedSize + " NextBlock: " + m_Blocks[i].m_NextBlockIdx + "\n";
                    else
                        ResultString += "BlockId: " + i + " DataSize: " + m_Blocks[i].UsedSize + "\n";
                }
            }

            ResultString += "\n\nUsedHeaders " + UsedIds + " of " + m_Headers.Length + " available ids\n";
            ResultString += "Used " + (FreeBlocks + UsedBlocks) + " of " + m_NumBlocks + " available blocks (partly: " + UsedBlocks + " full: " + FreeBlocks + ")\n";
            ResultString += "Stored: " + StoredBytes + "Bytes userdata\n";

            return ResultString;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }


    /// <summary>
    /// Saves only dirty headers and blocks, for all ids.
    /// </summary>
    public bool Save(string _Filename)
    {
        return Save(_Filename, false, null);
    }


    public bool Save(string _Filename, bool _bForceWriteUnchanged)
    {
        return Save(_Filename, _bForceWriteUnchanged, null);
    }


    /// <summary>
    /// _BlocksToSave limits the write to the listed entry ids; null means all of them.
    /// </summary>
    public bool Save(string _Filename, bool _bForceWriteUnchanged, IList<int> _BlocksToSave)
    {
        m_Mutex.WaitOne();
        Stream datastream = null;
        try
        {
            // OpenOrCreate does not truncate, so header and block slots that are not rewritten
            // keep their earlier bytes. This is what makes writing only dirty parts work.
            datastream = new FileStream(_Filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            if (datastream != null)
            {
                return Save(datastream, _bForceWriteUnchanged, _BlocksToSave);
            }
            return false;
        }
        catch (Exception e)
        {
            CDralaviaDebug.LogError("Error saving file: " + _Filename + ":" + e.ToString());
        }
        finally
        {
            if (datastream != null)
            {
                datastream.Close();
            }
            m_Mutex.ReleaseMutex();
        }
        return false;
    }

    /// <summary>
    /// Reads all headers, then follows each chain from the stream. Blocks that no chain reaches are
    /// not read and keep their in-memory state. The returned array has true for each entry that
    /// loaded with matching checksums.
    /// </summary>
    public bool[] Load(Stream _stream)
    {
        m_Mutex.WaitOne();
        try
        {
            // Headers always start at byte 0, whatever position the caller left the stream at.
            _stream.Position = 0;

            // The whole header table is read first, because blocks are read afterwards by seeking
            // to each chain's slots.
            for (int i = 0; i < m_Headers.Length; i++)
            {
                m_Headers[i] = CDataHeader.FromStream(_stream);
            }

            bool[] ResultHeaderLoadedAndCorrect = new bool[m_Headers.Length];
            // Records the blocks of the current chain so a failed entry can clear them, and so a
            // link back into the chain is detected.
            List<int> AllDataBlocksInOrder = new List<int>(64);

            for (int i = 0; i < m_Headers.Length; i++)
            {
                AllDataBlocksInOrder.Clear();
                bool bHeaderIsRight = true;
                int CurrentBlockIndex = m_Headers[i].m_StartBlockIdx;

                while (CurrentBlockIndex >= 0)
                {
                    // A link past the last block or back into the chain makes the entry corrupt.
                    // The header is emptied at once, so its checksum check does not follow the link.
                    if (CurrentBlockIndex >= m_Blocks.Length || AllDataBlocksInOrder.Contains(CurrentBlockIndex))
                    {
                        CDralaviaDebug.LogError("Header: " + i + " datablock link corrupt: " + CurrentBlockIndex);
                        bHeaderIsRight = false;
                        m_Headers[i].Clear();
                        break;
                    }

                    // Seek to the block's fixed slot. Example with defaults: block 3 is at 8192 +
                    // 3 * 8192 = 32768.
                    _stream.Position = m_BlocksBegin + CurrentBlockIndex * m_BlockDataSizeRaw;
                    m_Blocks[CurrentBlockIndex] = CDataBlock.FromStream(_stream, m_BlockDataSize);
                    AllDataBlocksInOrder.Add(CurrentBlockIndex);

                    // check if the block has correct crc
                    bool bBlockIsRight = CheckBlockCrc(m_Blocks[CurrentBlockIndex]);
                    if (!bBlockIsRight)
                    {
                        CDralaviaDebug.LogError("Header: " + i + " datablock corrupt: " + CurrentBlockIndex);
                    }
                    bHeaderIsRight &= bBlockIsRight;

                    // FromStream has already dropped the link of a block that is not full, so the
                    // walk ends at the first partly filled block.
                    CurrentBlockIndex = m_Blocks[CurrentBlockIndex].m_NextBlockIdx;
                }

                // check if header data has correct crc
                bool bDataIsRight = CheckBlockCrc(m_Headers[i]);
                if (!bDataIsRight)
                {
                    CDralaviaDebug.LogError("Header: " + i + " data corrupt: ");
                }
                bHeaderIsRight &= bDataIsRight;

                // A bad block or a bad entry checksum empties the whole entry and frees all its
                // blocks, so a Save afterwards writes it as empty.
                if (!bHeaderIsRight)
                {
                    LogError("SavegameBlock '" + (i) + "' is corrupt, replacing with empty block");

                    // free the header (loses all it's datablocks as well)
                    m_Headers[i].Clear();

                    // clear all it's datablocks
                    for (int j = 0; j < AllDataBlocksInOrder.Count; j++)
                    {
                        m_Blocks[AllDataBlocksInOrder[j]].Clear();
                    }
                }

                ResultHeaderLoadedAndCorrect[i] = bHeaderIsRight;

                // Set inside the loop, so with zero headers it stays false.
                m_IsLoaded = true;
            }

            // Only logs problems: duplicate links and used blocks that no chain reaches. Its
            // result does not change what Load returns.
            DoSanityChecks();
            return ResultHeaderLoadedAndCorrect;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Compares the stored block checksum with one computed over the block's first UsedSize bytes;
    /// a null block counts as a mismatch.
    /// </summary>
    bool CheckBlockCrc(CDataBlock _Block)
    {
        if (_Block != null)
        {
            int crc = (int)CChecksumCalculator.Instance.ComputeChecksum(_Block.m_Data, _Block.UsedSize);
            if (_Block.m_Crc == crc)
            {
                return true;
            }
            else
            {
                CDralaviaDebug.LogError("Checksum mismatch. Datelen: " + _Block.UsedSize + " Old: " + _Block.m_Crc + " <=> " + crc);
            }
        }
        else
        {
            CDralaviaDebug.LogError("Block == null");
        }
        return false;
    }

    /// <summary>
    /// For an entry with a chain, the checksum is computed over the bytes ReadDataBlock gathers
    /// from it. For an entry without one, it is computed over null.
    /// </summary>
    bool CheckBlockCrc(CDataHeader _Header)
    {
        if (_Header != null)
        {
            byte[] Data = null;

            if (_Header.m_StartBlockIdx >= 0)
            {
                // Version -1 skips the version test, so any stored version is read.
                Data = ReadDataBlock(_Header, null, -1);
            }

            int crc = (int)CChecksumCalculator.Instance.ComputeChecksum(Data);
            if (_Header.m_Crc == crc)
            {
                return true;
            }
            else
            {
                CDralaviaDebug.LogError("Header Checksum mismatch. Datalen:" + _Header.DataSize + " Start: " + _Header.m_StartBlockIdx + " Old: " + _Header.m_Crc + " <=> " + crc);
            }
        }
        else
        {
            CDralaviaDebug.LogError("Header == null");
        }
        return false;
    }


    /// <summary>
    /// Writes dirty (or, if forced, all) headers in the first pass, then the dirty blocks of those
    /// headers' chains in the second. Returns true if anything was written.
    /// </summary>
    public bool Save(Stream _Stream, bool _bForceWriteUnchanged, IList<int> _BlocksToSave)
    {
        m_Mutex.WaitOne();
        try
        {
            bool AnyHeaderWasDirty = false;
            string DebugWroteBlocks = string.Empty;
            DebugWroteBlocks += "Headers: ";

            bool[] HeaderIdsIWrite = new bool[m_Headers.Length];

            /* first write all block descriptions */
            _Stream.Position = 0;

            for (int i = 0; i < m_Headers.Length; i++)
            {
                if (_BlocksToSave == null || _BlocksToSave.Contains(i))
                {
                    // WriteDataBlock marks the header dirty whenever any of its blocks changes, so
                    // a changed block always gets its header written as well, and with it the
                    // block.
                    HeaderIdsIWrite[i] = m_Headers[i].IsDirty || _bForceWriteUnchanged;

                    if (HeaderIdsIWrite[i])
                    {
                        _Stream.Position = i * HEADER_SIZE;

                        // The dirty flag is cleared before ToStream so the word on disk has it
                        // cleared, and a later Load does not see the entry as dirty.
                        m_Headers[i].IsDirty = false;

                        m_Headers[i].ToStream(_Stream);

                        AnyHeaderWasDirty = true;

                        DebugWroteBlocks += i + "(Size:" + m_Headers[i].DataSize + "Crc:" + m_Headers[i].m_Crc + ")   ";
                    }
                }
            }

            for (int i = 0; i < m_Headers.Length; i++)
            {
                // Only chains of headers written in the first pass are walked; blocks no longer on
                // any chain are not rewritten, and Load does not read them.
                if (HeaderIdsIWrite[i])
                {
                    if (_BlocksToSave == null || _BlocksToSave.Contains(i))
                    {
                        int CurrentBlockIndex = m_Headers[i].m_StartBlockIdx;
                        DebugWroteBlocks += "\nBlocks: ";

                        while (CurrentBlockIndex >= 0)
                        {
                            CDataBlock CurrentBlock = m_Blocks[CurrentBlockIndex];
                            if (CurrentBlock.IsDirty || _bForceWriteUnchanged)
                            {
                                CurrentBlock.IsDirty = false;
                                int nBlockPos = m_BlocksBegin + CurrentBlockIndex * m_BlockDataSizeRaw;
                                // The block goes to its fixed slot, whatever order the chain
                                // visits it in.
                                _Stream.Position = nBlockPos;

                                CurrentBlock.ToStream(_Stream);

                                AnyHeaderWasDirty = true;
                                DebugWroteBlocks += CurrentBlockIndex + "(Pos: " + nBlockPos + "Size:" + CurrentBlock.UsedSize + " Crc:" + CurrentBlock.m_Crc + ")   ";
                            }

                            CurrentBlockIndex = CurrentBlock.m_NextBlockIdx;
                        }
                    }
                }
            }

            return AnyHeaderWasDirty;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }


    /// <summary>
    /// Clears each entry in turn; nothing is written until Save.
    /// </summary>
    public void ClearAll()
    {
        m_Mutex.WaitOne();
        try
        {
            for (int i = 0; i < m_Headers.Length; i++)
            {
                ClearBlock(i);
            }
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Frees every block of the entry's chain and empties its header, which turns dirty. An id
    /// outside the header table throws.
    /// </summary>
    public void ClearBlock(int _BlockId)
    {
        m_Mutex.WaitOne();
        try
        {
            if (m_Headers[_BlockId].m_StartBlockIdx >= 0)
            {
                // Cleanup Datablocks (if exist)
                CDataBlock CurrentBlock = m_Blocks[m_Headers[_BlockId].m_StartBlockIdx];
                while (CurrentBlock != null)
                {
                    // The next block is fetched before Clear resets m_NextBlockIdx, or the walk
                    // would stop after the first block.
                    CDataBlock NextBlock = GetNextBlockForBlock(CurrentBlock);
                    CurrentBlock.Clear();
                    CurrentBlock = NextBlock;
                }
            }
            m_Headers[_BlockId].Clear();
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }

    }



    /// <summary>
    /// Writes without changing the stored version.
    /// </summary>
    public void WriteDataBlock(int _BlockId, byte[] _Data)
    {
        WriteDataBlock(_BlockId, _Data, -1);
    }


    // the version parameter is used for debugging only.
    // DO NOT USE IT AS A VERSIONING CHECK!
    public void WriteDataBlock(int _BlockId, byte[] _Data, int _Version)
    {
        // Stores _Data under the id by overwriting the blocks of the existing chain in order and
        // appending free blocks when it runs out. The header ends up dirty if its length, version
        // or any block changed.
        m_Mutex.WaitOne();
        try
        {
            CDataHeader HeaderForId = GetDataHeaderForId(_BlockId);

            // Blocks the entry needs beyond its chain must be free, else it fails before anything
            // changes.
            int MissingBlocks = Math.Max(1, (_Data.Length + m_BlockDataSize - 1) / m_BlockDataSize);
            // Each block already on the chain covers one needed block; only the rest must come
            // from free blocks.
            for (int BlockIdx = HeaderForId.m_StartBlockIdx; BlockIdx >= 0 && MissingBlocks > 0; BlockIdx = m_Blocks[BlockIdx].m_NextBlockIdx)
                MissingBlocks--;
            for (int i = 0; i < m_NumBlocks && MissingBlocks > 0; i++)
            {
                if (m_Blocks[i].IsFree)
                    MissingBlocks--;
            }
            if (MissingBlocks > 0)
            {
                LogError("No more free blocks available");
                throw new InvalidOperationException("No more free blocks available");
            }

            // Allocates the first block if the entry has none yet; the count check above ensures
            // one is free.
            CDataBlock CurrentDataBlock = GetStartBlockForHeader(HeaderForId);

            if (HeaderForId.DataSize != _Data.Length)
                HeaderForId.IsDirty = true;
            HeaderForId.DataSize = _Data.Length;

            if (_Version >= 0)
            {
                if (HeaderForId.m_Version != _Version)
                    HeaderForId.IsDirty = true;
                HeaderForId.m_Version = _Version;
            }

            // The first block takes up to m_BlockDataSize bytes; the loop below fills the
            // following blocks until DataSize bytes are placed.
            int CurrentOffset = CurrentDataBlock.CopyFromArray(_Data, 0, m_BlockDataSize);
            if (CurrentDataBlock.IsDirty)
                HeaderForId.IsDirty = true;

            while (CurrentOffset < HeaderForId.DataSize)
            {
                CDataBlock ReferenceBlock = CurrentDataBlock;

                int NewBlockIdx;
                if (ReferenceBlock.m_NextBlockIdx < 0)
                {
                    // The count check at the top ensures a free block is found here, so no -1 is
                    // stored as a link.
                    NewBlockIdx = GetEmptyBlockIdx();
                    ReferenceBlock.m_NextBlockIdx = NewBlockIdx;
                    // The new link is saved even when the block's bytes are unchanged.
                    ReferenceBlock.IsDirty = true;
                }
                else
                {
                    NewBlockIdx = ReferenceBlock.m_NextBlockIdx;
                }

                CurrentDataBlock = m_Blocks[NewBlockIdx];

                CurrentOffset = CurrentDataBlock.CopyFromArray(_Data, CurrentOffset, m_BlockDataSize);
                if (CurrentDataBlock.IsDirty)
                    HeaderForId.IsDirty = true;
            }

            // create crc
            int newcrc = (int)CChecksumCalculator.Instance.ComputeChecksum(_Data);
            // The checksum over the whole array is what Load later checks against the bytes read
            // back from the chain.
            if (newcrc != HeaderForId.m_Crc)
                HeaderForId.IsDirty = true;
            // Storing the new checksum only when dirty leaves an unchanged entry untouched for
            // Save.
            if (HeaderForId.IsDirty)
                HeaderForId.m_Crc = newcrc;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Reads the entry whatever its stored version.
    /// </summary>
    public byte[] ReadDataBlock(int _BlockId, byte[] _Data)
    {
        return ReadDataBlock(_BlockId, _Data, -1);
    }

    /// <summary>
    /// Returns -1 when the id has no header; GetDataHeaderForId logs that case.
    /// </summary>
    public int GetDataBlockVersion(int _BlockId)
    {
        m_Mutex.WaitOne();
        try
        {
            CDataHeader StorageDebugForId = GetDataHeaderForId(_BlockId);
            if (StorageDebugForId != null)
                return StorageDebugForId.m_Version;
            return -1;
        }
        catch (Exception)
        {
            return -1;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    // intended for upgrades: according to version flag you need to create the header in the first place
    // each time you call this function you will mark the block as dirty, so only call this function
    // to upgrade the version, when nothing else changed.
    public bool SetDataBlockVersion(int _BlockId, int _Version)
    {
        m_Mutex.WaitOne();
        try
        {
            // An id outside the header table gives null here, and the method returns false.
            CDataHeader StorageDebugForId = GetDataHeaderForId(_BlockId);
            if (StorageDebugForId != null)
            {
                // The header only turns dirty when the version actually changes.
                if (StorageDebugForId.m_Version != _Version)
                    StorageDebugForId.IsDirty = true;

                StorageDebugForId.m_Version = _Version;
                return true;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }

        return false;
    }

    /// <summary>
    /// Returns null when the header is missing, or when _Version is 0 or above and does not match
    /// the stored version. _Data is reused if it is large enough. A reused buffer can be longer
    /// than DataSize, and bytes past DataSize then keep what they held. A header with no start
    /// block gets one allocated here.
    /// </summary>
    byte[] ReadDataBlock(CDataHeader _Header, byte[] _Data, int _Version)
    {
        m_Mutex.WaitOne();
        try
        {
            if (_Header == null || (_Version >= 0 && _Header.m_Version != _Version))
            {
                _Data = null;
                return _Data;
            }

            CDataBlock CurrentDataBlock = GetStartBlockForHeader(_Header);

            CDataBlock ReferenceBlock = CurrentDataBlock;

            // A new array is only made when the given one is missing or too short; it then has
            // exactly DataSize bytes.
            if (_Data == null || _Data.Length < _Header.DataSize)
            {
                _Data = new byte[_Header.DataSize];
            }

            // Each CopyToArray returns the offset past the bytes copied, and the loop moves down
            // the chain until DataSize bytes are gathered.
            int CurrentOffset = CurrentDataBlock.CopyToArray(_Data, 0, m_BlockDataSize);

            while (CurrentOffset < _Header.DataSize)
            {
                ReferenceBlock = CurrentDataBlock;

                int BlockReferenceIdx = ReferenceBlock.m_NextBlockIdx;
                if (BlockReferenceIdx >= 0)
                {
                    CurrentDataBlock = m_Blocks[BlockReferenceIdx];
                    CurrentOffset = CurrentDataBlock.CopyToArray(_Data, CurrentOffset, m_BlockDataSize);
                }
                else
                {
                    // The chain ended before DataSize bytes were read; the buffer is still
                    // returned, with the rest of it as it was.
                    CDralaviaDebug.LogError("Not enough data in DataBlock! Or missing >>>next<<< block!");
                    break;
                }
            }
            return _Data;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

	/// <summary>
	/// Looks up the header under the lock and passes it on; an unknown id gives a null header, so
	/// null comes back.
	/// </summary>
	public byte[] ReadDataBlock(int _BlockId, byte[] _Data, int _Version)
	{
		m_Mutex.WaitOne();
		try
		{
	        CDataHeader ADataHeader = GetDataHeaderForId(_BlockId);
            return ReadDataBlock(ADataHeader, _Data, _Version);
        }
        finally
		{
			m_Mutex.ReleaseMutex();
		}
	}

    /// <summary>
    /// Returns the stored whole-entry checksum, or 0 for an id past the end of the table.
    /// </summary>
    public int GetDataBlockChecksum(int _BlockId)
    {
        m_Mutex.WaitOne();
        try
        {
            if (_BlockId < m_Headers.Length)
            {
                return m_Headers[_BlockId].m_Crc;
            }
            return 0;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }


    /// <summary>
    /// Takes the free block with the lowest index and marks it used; returns -1 if none is free.
    /// </summary>
    int GetEmptyBlockIdx()
    {
        // Blocks may only be handed out after Load, since before that the free flags do not
        // describe any stored file.
        CDralaviaDebug.Assert(m_IsLoaded);

        for (int i = 0; i < m_NumBlocks; i++)
        {
            if (m_Blocks[i].IsFree)
            {
                m_Blocks[i].IsFree = false;
                return i;
            }
        }
        LogError("No more free blocks available");
        return -1;
    }


    /// <summary>
    /// Index errors are caught and logged, so an unknown id gives null instead of an exception.
    /// </summary>
    CDataHeader GetDataHeaderForId(int _Id)
    {
        try
        {
            return m_Headers[_Id];
        }
        catch (Exception)
        {
            LogError("Savegame header for id: " + _Id + " not found!");
        }
        return null;
    }


    /// <summary>
    /// Gives the first block of the entry, allocating one and linking the header to it when the
    /// entry has none. Throws when no block is free.
    /// </summary>
    CDataBlock GetStartBlockForHeader(CDataHeader _DataHeader)
    {
        CDataBlock StartBlock = null;
        if (_DataHeader.m_StartBlockIdx < 0)
        {
            int EmptyIdx = GetEmptyBlockIdx();
            if (EmptyIdx < 0)
            {
                LogError("No more free blocks available");
                throw new InvalidOperationException("No more free blocks available");
            }
            StartBlock = m_Blocks[EmptyIdx];
            _DataHeader.m_StartBlockIdx = EmptyIdx;
        }
        else
        {
            StartBlock = m_Blocks[_DataHeader.m_StartBlockIdx];
        }

        return StartBlock;
    }


    /// <summary>
    /// Returns null at the end of a chain or when the stored index is past the end of m_Blocks, so
    /// callers can loop until null.
    /// </summary>
    CDataBlock GetNextBlockForBlock(CDataBlock _DataBlock)
    {
        if (_DataBlock != null)
        {
            if (_DataBlock.m_NextBlockIdx >= 0)
            {
                if (_DataBlock.m_NextBlockIdx < m_Blocks.Length)
                {
                    return m_Blocks[_DataBlock.m_NextBlockIdx];
                }
                else
                {
                    LogError("Error no such block idx!: " + _DataBlock.m_NextBlockIdx);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Called from Load, which already holds the mutex, so it takes no lock itself.
    /// </summary>
    bool DoSanityChecks()
    {
        // Starts true and turns false on any duplicate link, so true means no duplicates were
        // found; unreached blocks are only logged.
        bool IntegrityErrorFound = true;

        // check headers for double blockidx-entries
        Dictionary<int, int> HeaderToBlockTrackingDictionary = new Dictionary<int, int>(m_Headers.Length);
        for (int i = 0; i < m_Headers.Length; i++)
        {
            // Two headers starting at the same block would share a chain.
            if (m_Headers[i].m_StartBlockIdx != -1)
            {
                if (HeaderToBlockTrackingDictionary.ContainsKey(m_Headers[i].m_StartBlockIdx))
                {
                    LogError("Header(" + i + ") First Block index double entry: Index: " + m_Headers[i].m_StartBlockIdx + " already in headeridx: " + HeaderToBlockTrackingDictionary[m_Headers[i].m_StartBlockIdx]);
                    IntegrityErrorFound = false;
                }
                else
                {
                    HeaderToBlockTrackingDictionary[m_Headers[i].m_StartBlockIdx] = i;
                }
            }
        }

        // check blocks for double blockidx-entries
        Dictionary<int, int> BlockToBlockTrackingDictionary = new Dictionary<int, int>(m_Blocks.Length);
        for (int i = 0; i < m_Blocks.Length; i++)
        {
            // Two blocks pointing to the same next block would merge two chains.
            if (m_Blocks[i].m_NextBlockIdx != -1)
            {
                if (BlockToBlockTrackingDictionary.ContainsKey(m_Blocks[i].m_NextBlockIdx))
                {
                    LogError("Block(" + i + ") Next Block index double entry: Index: " + m_Blocks[i].m_NextBlockIdx + " already in blockidx: " + BlockToBlockTrackingDictionary[m_Blocks[i].m_NextBlockIdx]);
                    IntegrityErrorFound = false;
                }
                else
                {
                    BlockToBlockTrackingDictionary[m_Blocks[i].m_NextBlockIdx] = i;
                }
            }
        }

        // check blocks that are not in use
        Dictionary<int, object> BlockIndicesThatShouldBeReferenced = new Dictionary<int, object>(m_Blocks.Length);
        for (int i = 0; i < m_Blocks.Length; i++)
        {
            // Every block not marked free should sit on some header's chain; the walk below
            // removes the ones that do.
            if (!m_Blocks[i].IsFree)
            {
                BlockIndicesThatShouldBeReferenced.Add(i, null);
            }
        }
        for (int i = 0; i < m_Headers.Length; i++)
        {
            int CurrentBlockIndex = m_Headers[i].m_StartBlockIdx;
            int PrevBlockIndex = -1;
            // Stopping when a block links to itself keeps the walk finite in that case.
            while (CurrentBlockIndex >= 0 && CurrentBlockIndex != PrevBlockIndex)
            {
                BlockIndicesThatShouldBeReferenced.Remove(CurrentBlockIndex);
                PrevBlockIndex = CurrentBlockIndex;
                CurrentBlockIndex = m_Blocks[CurrentBlockIndex].m_NextBlockIdx;
            }

        }
        foreach (int blockidx in BlockIndicesThatShouldBeReferenced.Keys)
        {
            LogError("BlockIdx : " + blockidx + " seems not to be references by any header or other block");
        }

        return IntegrityErrorFound;
    }

    static void Log(string _Message)
    {
        CDralaviaDebug.Log(_Message);
    }

    /// <summary>
    /// Each error also logs the full usage report, which takes the mutex again on the same thread.
    /// </summary>
    void LogError(string _Message)
    {
        sLogError(_Message);
        PrintUsageStatistics();
    }

    /// <summary>
    /// Static so CDataBlock.FromStream can log without a storage instance.
    /// </summary>
    static void sLogError(string _Message)
    {
        CDralaviaDebug.LogError(_Message);
    }


    /// <summary>
    /// Lets a caller hold the storage across several calls; it must call UnLock on the same thread
    /// as many times as it called Lock.
    /// </summary>
    public void Lock()
    {
        m_Mutex.WaitOne();
    }


    /// <summary>
    /// ReleaseMutex has to run on the thread that took the lock.
    /// </summary>
    public void UnLock()
    {
        m_Mutex.ReleaseMutex();
    }
}
