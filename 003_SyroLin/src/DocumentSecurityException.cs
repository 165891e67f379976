/*
 * An exception that only passes its message to the base, registered for COM under a fixed ProgId
 * and Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace SyroLin
{
    
    [ProgId("SyroLin10.SecurityException")]
    [Guid("5A632070-0101-67DD-A809-D8EC760CD83C")]
    
    public class DocumentSecurityException : Exception
    {
      

        public DocumentSecurityException(String message) : base(message)
        {

        }
    }   
}
