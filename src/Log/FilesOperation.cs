/*
 * Appends text to files under one process-wide lock, creating the folder first; both methods
 * report any failure as false instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace DeviceService.Log
{
    class FilesOperation
    {
        /// <summary>
        /// Static, so writes from every instance are serialized on this one lock.
        /// </summary>
        private static readonly object lockHelper = new object();
        /// <summary>
        /// 写文本文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="content"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            bool result = false;
            try
            {
                //lock解决可能一段时间内有很多写文本的请求，阻止这些线程之间相互竞争资源
                lock (lockHelper)
                {
                    // The result is ignored; if creation failed, opening the stream throws and
                    // SaveFile returns false.
                    this.CreateDirectory(path);
                    // Folder and name are joined by plain concatenation, so path must end with a
                    // separator, e.g. "logs\" + "a.txt"; Append creates a missing file and writes
                    // at its end.
                    using (var fileStream = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                    {
                        using (var stream = new StreamWriter(fileStream, Encoding.GetEncoding(encoding)))
                        {
                            stream.Write(content);
                        }
                    }
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path"></param>
        public bool CreateDirectory(string path)
        {
            try
            {
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                else
                {
                    // False also means the folder already exists, so callers can't tell that from
                    // an error.
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
