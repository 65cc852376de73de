using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

///////////////////////
// CEncryptionUtils //
/////////////////////

public static class CEncryptionUtils
{
    /// <summary>
    /// Passphrase fed into key derivation; changing it makes every previously stored encrypted
    /// value undecryptable.
    /// </summary>
    private static string m_Value = "ENCRYPTION_PASSPHRASE_PLACEHOLDER";
    /// <summary>
    /// Marker put in front of every EncryptString result and checked by DecryptString; changing it
    /// makes earlier output be rejected as not encrypted.
    /// </summary>
    private static string m_Magic = "#:Cruciatus:#";
    
    ///////////////////////
    //  EncryptString  ///
    /////////////////////
    public static string EncryptString(string _Input)
    {
        try
        {
            var _MagicPrefix = m_Magic; // fixed magic to check if it was encrypted at all

            // create random salt prefix
            var _Salt = CUtils.GetRandomAlphaNumericString(8); // Generate a random 8-characters

            // derive part of the actual key data from the string passed in
            var _DeriveFromString = new Rfc2898DeriveBytes(m_Value,Encoding.UTF8.GetBytes(_Salt));

            // assign all the crypto object settings
            // crypto will drive a different key from user's secret key for each data packet
            var _Encryptor = new TripleDESCryptoServiceProvider();
            // 128 bits selects two-key Triple DES, so the key read below must be exactly 16 bytes;
            // the 8-byte IV matches the 64-bit DES block.
            _Encryptor.KeySize = 128;
            _Encryptor.Key  = _DeriveFromString.GetBytes(16);
            // Key bytes are read before IV bytes from the same derived stream; DecryptString must
            // read the same sizes in the same order or it gets a different key.
            _Encryptor.IV = _DeriveFromString.GetBytes(8);

            // perform encryption
            Byte[] _Encrypted = PerformCryptography(_Encryptor.CreateEncryptor(), Encoding.UTF8.GetBytes(_Input));

            // return encrypted string
            return (_MagicPrefix + _Salt + DralaviaConvert.ToBase64(_Encrypted));
        }
        catch (Exception e)
        {
            // Any failure, including from key derivation or encoding, is rethrown as a plain
            // Exception carrying the original text.
            throw new Exception("Could not encrypt input. Exception: "+e);
        }

    }
    
    ///////////////////////
    //  DecryptString  ///
    /////////////////////
    public static string DecryptString(string _Input)
    {
        // Runs outside the try, so a null input throws directly rather than being wrapped below.
        if (_Input.StartsWith(m_Magic) == false)
        {
            throw new Exception("Could not decrypt: "+_Input+": Not encrypted with this function.");
        }

        // Layout is magic + 8-character salt + base64 ciphertext; input shorter than magic plus 8
        // makes Substring throw, wrapped below.
        try
        {
            // first 8 characters are salt
            var _Salt = _Input.Substring(m_Magic.Length, 8);

            // second part in the wrapper is the actual encoded data
            var _Encrypted = _Input.Substring(m_Magic.Length+8);

            // decode base64
            var _Encoded = DralaviaConvert.FromBase64(_Encrypted);

            // re-create key generator
            var _DeriveFromString = new Rfc2898DeriveBytes(m_Value, Encoding.UTF8.GetBytes(_Salt));

            // re-create encryption provider
            var _Decryptor = new TripleDESCryptoServiceProvider();
            _Decryptor.KeySize = 128;
            _Decryptor.Key  = _DeriveFromString.GetBytes(16);
            // Same derivation order as EncryptString: 16 key bytes first, then 8 IV bytes.
            _Decryptor.IV = _DeriveFromString.GetBytes(8);

            // perform decryption
            Byte[] _DecryptedBytes = PerformCryptography(_Decryptor.CreateDecryptor(), _Encoded);
            // A wrong salt or passphrase usually surfaces as a padding error in the transform and
            // is wrapped by the catch below.
            string _Decrypted = Encoding.UTF8.GetString(_DecryptedBytes);
        
            // return decrypted string
            return _Decrypted;
        }
        catch (Exception e)
        {
            throw new Exception("Could not decrypt: "+_Input+" Exception: "+e);
        }
    }

    ////////////////////////
    // PerformCryptography //
    ////////////////////////
    private static Byte[] PerformCryptography(ICryptoTransform cryptoTransform, Byte[] data)
    {
        using (var _Stream = new MemoryStream()) {
            using (var _Crypto = new CryptoStream(_Stream, cryptoTransform, CryptoStreamMode.Write)) {
                _Crypto.Write(data, 0, data.Length);
                // Writes the padded final block; without it the last partial block would be
                // missing from the result.
                _Crypto.FlushFinalBlock();
                // Read inside the using so the array holds the flushed final block.
                return _Stream.ToArray();
            }
        }
    }  
}
