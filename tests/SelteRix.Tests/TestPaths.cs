using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The shell keeps static state (localizer, common paths) and WinForms wants one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelteRix.Tests
{
    /// <summary>Finds the shipped 001_SelteRix tree and runs a host window over it.</summary>
    public static class TestPaths
    {
        public static string SelteRixFolder
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "001_SelteRix")))
                    dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "001_SelteRix");
            }
        }

        /// <summary>Makes the shipped tree the current directory, as the README's start command does.</summary>
        public static void UseShippedTree()
        {
            Environment.CurrentDirectory = SelteRixFolder;
        }

        /// <summary>Pumps the message loop until the condition holds or the time runs out.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        public static object GetField(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) return field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
