/*
 * Turns an assembly's CodeBase URI into a local file path by unescaping its path part, and derives
 * the assembly's folder from that path.
 */
using System;
using System.IO;
using System.Reflection;

namespace Platform.Extensions
{
    public static class AssemblyExtensions
    {
        public static string GetFullPath(this Assembly assembly)
        {
            return Path.GetFullPath(System.Uri.UnescapeDataString(new Uri(assembly.CodeBase).AbsolutePath));
        }

        public static string GetFolder(this Assembly assembly)
        {
            return Path.GetDirectoryName(assembly.GetFullPath());
        }
    }
}
