/*
 * Public COM interface with a fixed Guid that offers the same sign and validate calls.
 */
using System;
using System.Runtime.InteropServices;


namespace SyroLin
{    
    [Guid("5A632070-0101-1CE1-B594-9E83AAD7170A")]
    public interface ISecurity
    {        
        
            bool Sign(string documentPath, string certSerialNumber);           

            bool Validate(string documentPath);        
    }

}
