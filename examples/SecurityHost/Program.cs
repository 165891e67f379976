/*
 * Does what a COM client of SyroLin does: creates CertificateManager and PDFSigner (by ProgId on
 * Windows; directly here, as Mono has no COM) and calls them through their COM interfaces.
 *
 *   SecurityHost choose [KeyUsage]      pick a certificate (default DigitalSignature), print its serial
 *   SecurityHost import                 import a certificate file into the store, print its serial
 *   SecurityHost info SERIAL            show a certificate
 *   SecurityHost sign FILE.pdf SERIAL   sign the file in place
 *   SecurityHost validate FILE.pdf ...  print whether each file's signatures are valid
 */
using System;
using SyroLin;
using SyroLin.Certificates;

namespace SecurityHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            ICertificateManager certificates = new CertificateManager();
            ISecurity signer = new PDFSigner();
            string command = args.Length > 0 ? args[0] : "";
            try
            {
                switch (command)
                {
                    case "choose":
                        KeyUsage usage = args.Length > 1 ? (KeyUsage)Enum.Parse(typeof(KeyUsage), args[1]) : KeyUsage.DigitalSignature;
                        Console.WriteLine("chosen: \"{0}\"", certificates.ChooseCertificateByKeyUsage(usage));
                        return 0;
                    case "import":
                        Console.WriteLine("imported: \"{0}\"", certificates.ImportCertificate());
                        return 0;
                    case "info":
                        if (args.Length < 2) break;
                        certificates.ShowCertificateInfo(args[1]);
                        return 0;
                    case "sign":
                        if (args.Length < 3) break;
                        Console.WriteLine("signed {0}: {1}", args[1], signer.Sign(args[1], args[2]));
                        return 0;
                    case "validate":
                        if (args.Length < 2) break;
                        bool all = true;
                        for (int i = 1; i < args.Length; i++)
                        {
                            bool valid = signer.Validate(args[i]);
                            Console.WriteLine("{0}: {1}", args[i], valid ? "valid" : "NOT valid");
                            all &= valid;
                        }
                        return all ? 0 : 1;
                }
            }
            catch (DocumentSecurityException e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 2;
            }
            Console.Error.WriteLine("usage: SecurityHost choose [KeyUsage] | import | info SERIAL | sign FILE.pdf SERIAL | validate FILE.pdf...");
            return 64;
        }
    }
}
