using System;
using System.Text;

/// <summary>
/// CRC-32 (IEEE 802.3, as in zip and PNG) of bytes and strings. The values are stable across runs
/// and machines, as ids built from names and stored checksums need. Thread safe.
/// </summary>
public class CChecksumCalculator : CSingleton<CChecksumCalculator>
{
    private static readonly UInt32[] m_Table = CreateTable();

    private static UInt32[] CreateTable()
    {
        UInt32[] _Table = new UInt32[256];
        for (UInt32 i = 0; i < 256; i++)
        {
            UInt32 _Value = i;
            for (int j = 0; j < 8; j++)
            {
                _Value = (_Value & 1) != 0 ? (0xEDB88320u ^ (_Value >> 1)) : (_Value >> 1);
            }
            _Table[i] = _Value;
        }
        return _Table;
    }

    /// <summary>
    /// The checksum of the first _Length bytes.
    /// </summary>
    public UInt32 ComputeChecksum(byte[] _Data, int _Length)
    {
        UInt32 _Crc = 0xFFFFFFFFu;
        for (int i = 0; i < _Length; i++)
        {
            _Crc = m_Table[(_Crc ^ _Data[i]) & 0xFF] ^ (_Crc >> 8);
        }
        return ~_Crc;
    }

    /// <summary>
    /// Null counts as no bytes (checksum 0), as CDataStorage checks an empty entry against null.
    /// </summary>
    public UInt32 ComputeChecksum(byte[] _Data)
    {
        return ComputeChecksum(_Data, _Data != null ? _Data.Length : 0);
    }

    /// <summary>
    /// The checksum of the string's UTF-8 bytes, as an int id.
    /// </summary>
    public int ComputeChecksum(string _Text)
    {
        byte[] _Bytes = Encoding.UTF8.GetBytes(_Text);
        return (int)ComputeChecksum(_Bytes, _Bytes.Length);
    }

    /// <summary>
    /// The checksum as 4 bytes, least significant first when _LittleEndian is set, else most
    /// significant first.
    /// </summary>
    public byte[] ComputeChecksumBytes(byte[] _Data, bool _LittleEndian)
    {
        UInt32 _Crc = ComputeChecksum(_Data);
        byte[] _Bytes = new byte[4];
        for (int i = 0; i < 4; i++)
        {
            _Bytes[_LittleEndian ? i : 3 - i] = (byte)(_Crc >> (8 * i));
        }
        return _Bytes;
    }
}
