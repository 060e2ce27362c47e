/*
 * Reads and writes JSON-backed data. GetStream and ReadFromFile read from the app's packaged
 * assets, not the file system. ReadFromInternalStorage reads a device file path, and
 * WriteToFileAsync writes one.
 */
using Library.SelveTor.Portable.Utils;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Library.SelveTor.Shared.Helper
{
    public class FileHelper
    {
        public static Stream GetStream(string fileName)
        {
            return Android.App.Application.Context.Assets.Open(fileName);
        }

		/// <summary>
		/// FileMode.Create replaces any existing file at path. The data is written as UTF-8 bytes
		/// without a byte-order mark.
		/// </summary>
		public static async Task WriteToFileAsync(string path, string data)
		{
			using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, true))
			{
				var bytes = Encoding.UTF8.GetBytes(data);
				await stream.WriteAsync(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// Despite its name, this reads an asset through GetStream. A JSON error is reported to
		/// Sentry and yields default(T). A missing asset throws from GetStream instead.
		/// </summary>
		public static T ReadFromFile<T>(string path)
        {
            var stream = GetStream(path);
            using (var reader = new StreamReader(stream))
            {
                string json = reader.ReadToEnd();
                try
                {
                    return JsonHelper.Deserialize<T>(json);
                }
                catch(Exception ex)
                {
					SentryAnalyticsHelper.TrackException(typeof(FileHelper), ex, "ReadFromFile");
				}
            }
            return default(T);
        }

        /// <summary>
        /// Opens an absolute file path. An open failure throws to the caller. Only a
        /// deserialization failure is reported and turned into default(T).
        /// </summary>
        public static T ReadFromInternalStorage<T>(string path)
        {
            FileStream fileRead = System.IO.File.OpenRead(path);
            var stream = (Stream)fileRead;
            using (var reader = new StreamReader(stream))
            {
                string json = reader.ReadToEnd();
                try
                {
                    return JsonHelper.Deserialize<T>(json);
                }
                catch (Exception ex)
                {
                    SentryAnalyticsHelper.TrackException(typeof(FileHelper), ex, "ReadFromInternalStorage");
                }
            }
            return default(T);
        }
    }
}
