/*
 * Appends text to a file whose path is resolved against the application base directory by MapPath,
 * adding a CRLF after the content unless isAddRn is false.
 */
using System.IO;
using Common.Infrastructure.Extensions;

namespace Common.BCL.IO
{
    public class FileDirectoryDriverPathHp
    {
        /// <summary>
        /// 写入文本文件中方法
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        /// <param name="isAddRn"></param>
        public static void AppendTextToFile(string path, string content, bool isAddRn = true)
        {
            path = path.MapPath();
            if (isAddRn)
            {
                // Each call adds its own CRLF, so repeated calls write one line apiece.
                File.AppendAllText(path, content + "\r\n");
            }
            else
            {
                File.AppendAllText(path, content);
            }
        }
    }
}
