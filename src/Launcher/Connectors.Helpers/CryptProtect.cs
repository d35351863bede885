using System;
using System.Runtime.InteropServices;
using System.Text;
using Launcher.Resources;

namespace Connectors.Helpers
{
    /// <summary>
    /// Encrypts with Windows DPAPI bound to the local machine and returns the cipher bytes as
    /// uppercase hex.
    /// </summary>
    public class CryptProtect : ICryptProtect
    {
        /// <summary>
        /// The CryptProtectPrompt structure is used by the CryptProtectData and CryptUnprotectData functions to 
        /// provide a user prompt. This structure is not used if the CRYPTPROTECT_UI_FORBIDDEN 
        /// value is provided. 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CryptProtectPrompt
        {
            /// <summary>
            /// Size of the structure, in bytes.
            /// </summary>
            public Int32 cbSize;

            /// <summary>
            /// DWORD that indicates the prompt type.
            /// </summary>
            public Int32 dwPromptFlags;

            /// <summary>
            /// HWND to the owner window.
            /// </summary>
            public IntPtr hwndApp;

            /// <summary>Zero-terminated Unicode string that is to be used for the user prompt.</summary>
            public String szPrompt;
        }

        /// <summary>
        /// The DataBlob structure is a generic structure used to pass a byte count and a pointer to data. 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DataBlob
        {
            /// <summary>
            /// Count of bytes in the data buffer.
            /// </summary>
            public Int32 cbData;

            /// <summary>Data buffer</summary>
            public IntPtr pbData;
        }

        #region DLL Constant Definitions

        // Defines a UI element that should not be displayed. 
        private const int CRYPTPROTECT_UI_FORBIDDEN = 0x1;

        // Associates the encrypted data with the local machine.
        private const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;

        #endregion

        #region DLL Function Signatures

        /// <summary>
        /// See the MSDN documentation for complete details. 
        /// </summary>
        /// <param name="pDataIn">A pointer to a DataBlob structure that contains the plain text to be encrypted.</param>
        /// <param name="szDataDescr">A null-terminated Unicode string that provides a meaningful description of the data. 
        /// </param>
        /// <param name="pOptionalEntropy">A pointer to a DataBlob structure that contains a pointer 
        /// and length of the optional entropy. If this parameter is NULL, no entropy is used. </param>
        /// <param name="pvReserved">Reserved parameter. Must be NULL.</param>
        /// <param name="pPromptStruct">A pointer to a CryptProtectPrompt structure that provides information 
        /// about where and how to prompt the user. This structure is not used if the CRYPTPROTECT_UI_FORBIDDEN 
        /// value is provided. </param>
        [DllImport("Crypt32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern Boolean CryptProtectData(
            ref DataBlob pDataIn,
            String szDataDescr,
            ref DataBlob pOptionalEntropy,
            IntPtr pvReserved,
            ref CryptProtectPrompt pPromptStruct,
            Int32 dwFlags,
            ref DataBlob pDataOut);

        #endregion

        /// <summary>
        /// Encrypts a password using the Windows data protection encryption mechanism (dpapi)
        /// </summary>
        public string EncryptPassword(string password)
        {
            // UTF-16LE, two bytes per character, so "ab" becomes 4 bytes.
            byte[] plainTextArray = Encoding.Unicode.GetBytes(password);
            byte[] entropy = new byte[0]; // entropy length always zero for this application.

            // put the passed in heap to be passed to cryptprotect
            DataBlob plainText = new DataBlob();

            // Receives the encrypted data.
            DataBlob cipherTextBlob = new DataBlob();

            DataBlob entropyBlob = new DataBlob();

            // Create a structure for the user interface requirements (none for this implementation). 
            CryptProtectPrompt promptStruct = new CryptProtectPrompt
            {
                cbSize = Marshal.SizeOf(typeof(CryptProtectPrompt)),
                dwPromptFlags = 0,
                hwndApp = IntPtr.Zero,
                szPrompt = null
            };

            // Use a heap pointer to pass the data we want to encrypt.
            // Allocate enough memory to hold the data you want to encrypt...
            try
            {
                // The plain text is copied into unmanaged memory because the native call takes a
                // pointer and a byte count.
                int plainTextSize = plainTextArray.Length;
                plainText.pbData = Marshal.AllocHGlobal(plainTextSize);
                if (plainText.pbData == IntPtr.Zero)
                {
                    // Could not allocate memory...
                    throw new Exception(TextResources.ConnectorHelpers.CouldNotAllocatePlainTextBuffer());
                }

                plainText.cbData = plainTextSize;
                Marshal.Copy(plainTextArray, 0, plainText.pbData, plainTextSize);
            }
            catch (Exception ex)
            {
                // Any failure here, including the allocation check, is rethrown as a plain
                // Exception carrying only the original message.
                throw new Exception(TextResources.ConnectorHelpers.ExceptionMarshallingData(ex.Message));
            }

            // Allocate a heap pointer to hold the optional entropy. 
            // Allocate enough memory to hold the optional entropy...
            try
            {
                var entropySize = entropy.Length;
                entropyBlob.pbData = Marshal.AllocHGlobal(entropy.Length);
                if (entropyBlob.pbData == IntPtr.Zero)
                {
                    // Could not allocate memory...
                    throw new Exception(TextResources.ConnectorHelpers.CouldNotAllocateEntropyBuffer());
                }

                Marshal.Copy(entropy, 0, entropyBlob.pbData, entropySize);
                entropyBlob.cbData = entropySize;
            }
            catch (Exception ex)
            {
                // Same wrapping as for the plain-text buffer.
                throw new Exception(TextResources.ConnectorHelpers.ExceptionMarshallingData(ex.Message));
            }

            // Call CryptProtectData to encrypt the data in pbData.  
            bool success = CryptProtectData(
                ref plainText,
                "psw",
                ref entropyBlob,
                IntPtr.Zero,
                ref promptStruct,
                CRYPTPROTECT_LOCAL_MACHINE | CRYPTPROTECT_UI_FORBIDDEN,
                ref cipherTextBlob);

            // Free the memory if needed
            if (plainText.pbData != IntPtr.Zero)
            {
                // Both input buffers are freed before the success check, so a failed call doesn't
                // leave them allocated.
                Marshal.FreeHGlobal(plainText.pbData);
            }

            // Free entropy memory.
            if (entropyBlob.pbData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(entropyBlob.pbData);
            }

            // Check the result and throw an exception if not successfull...
            if (!success)
            {
                // Thrown only after the input buffers have been freed.
                throw new Exception(TextResources.ConnectorHelpers.EncryptionFailed());
            }

            // Get the encrypted text into a managed byte array
            byte[] cipherTextArray = new byte[cipherTextBlob.cbData];
            // The output buffer is allocated by CryptProtectData; it is copied out and freed here.
            Marshal.Copy(cipherTextBlob.pbData, cipherTextArray, 0, cipherTextBlob.cbData);
            Marshal.FreeHGlobal(cipherTextBlob.pbData);

            // Convert byte array to string
            var cipherText = "";
            foreach (var chr in cipherTextArray)
            {
                // Two hex digits per byte, left-padded and uppercase: 10 becomes "0A", so the text
                // is twice the cipher length.
                cipherText += Convert.ToString(chr, 16).PadLeft(2, '0').ToUpper();
            }

            return cipherText;
        }
    }
}
