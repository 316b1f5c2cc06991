/*
 * Stand-in for the maker's shared library MehrPublic and its update server, which are not served.
 * It has only the members CalsaTia calls. The update server is a folder: UpdatorServerAddress names
 * it (by default the folder Updates beside the program), and the folder of each program, named
 * after the program without its extension, holds Version.txt: the newest version on its first line
 * and then its description, in which '~' parts the changes from the server's message.
 * CryptorEngine is one-way: a keyed hash, with no way back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace MehrPublic
{
    public class Response<T>
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }

    public static class CryptorEngine
    {
        static readonly byte[] Key = Encoding.UTF8.GetBytes("MehrPublic.CryptorEngine");

        /// <summary>
        /// The text's keyed hash in Base64; with useHashing false, its plain SHA-256 instead.
        /// </summary>
        public static string Encrypt(string text, bool useHashing)
        {
            var bytes = Encoding.UTF8.GetBytes(text ?? "");
            return Convert.ToBase64String(useHashing ? HMACSHA256.HashData(Key, bytes) : SHA256.HashData(bytes));
        }
    }

    public static class PublicPublic
    {
        public static string SoftwareName { get; set; }
        /// <summary>The folder of this program on the update server, ending in a separator.</summary>
        public static string USA { get; set; }
        public static string UpdatorServerAddress { get; set; } = Path.Combine(AppContext.BaseDirectory, "Updates") + "/";
        public static string CurrentVersion { get; set; }
        public static string NewVersion { get; set; }
        public static string NewVersionDesc { get; set; }
        /// <summary>0 read, 1 the server's folder cannot be reached, -1 its version file cannot be read.</summary>
        public static int Result { get; set; }

        public static void GetLocalVersion()
        {
            CurrentVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version?.ToString();
        }

        public static void GetNewVersion()
        {
            NewVersion = null;
            NewVersionDesc = null;
            if (string.IsNullOrEmpty(USA) || !Directory.Exists(USA))
            {
                Result = 1;
                return;
            }
            try
            {
                var lines = File.ReadAllLines(Path.Combine(USA, "Version.txt"));
                NewVersion = lines[0].Trim();
                NewVersionDesc = string.Join(Environment.NewLine, lines, 1, lines.Length - 1);
                Result = 0;
            }
            catch (Exception)
            {
                Result = -1;
            }
        }

        /// <summary>
        /// GetNewVersion for the named program, off the calling thread.
        /// </summary>
        public static Task GetNewVersionAsync(string softwareName)
        {
            SoftwareName = softwareName;
            USA = UpdatorServerAddress + Path.GetFileNameWithoutExtension(softwareName) + "/";
            return Task.Run(GetNewVersion);
        }
    }
}
