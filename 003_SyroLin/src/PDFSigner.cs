/*
 * COM-creatable class that exposes signing and validation to COM clients through the ISecurity
 * interface and a fixed GUID and ProgId. Each method only forwards to the static Security entry
 * point.
 */
using System;
using System.Runtime.InteropServices;

namespace SyroLin
{
    /// <summary>
    /// ClassInterfaceType.None makes COM expose only the ISecurity interface, with no generated
    /// class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5A632070-0101-424A-1A03-BC1F01CE9CE6")]
    [ComDefaultInterface(typeof(ISecurity))]
    [ProgId("SyroLin10.COMServices")]
    public class PDFSigner : ISecurity
    {
        public bool Sign(string documentPath, string certSerialNumber)
        {
            return SyroLin.Security.PKISign(documentPath, certSerialNumber);
        }

        public bool Validate(string documentPath)
        {
            return SyroLin.Security.PKIValidate(documentPath);
        }
    }
}
