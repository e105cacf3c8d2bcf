using System;

namespace MeetingBar.Universals
{
    public static class FileOperations
    {
        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string GetFileSize(double size)
        {
            string s = string.Empty;
            string[] unit = { "B", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            // At 1024 PB or more the index runs past the last unit, and an empty string is
            // returned.
            if (i < unit.Length)
            {
                // "F2" uses the current culture's decimal separator.
                s = size.ToString("F2") + unit[i];
            }
            return s;
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetFileType(string file)
        {
            var extension = System.IO.Path.GetExtension(file);
            var fileType = "other";
            // The lower-cased extension is matched; an unlisted or missing extension gives
            // "other". A null path makes the extension null, so ToLower throws.
            switch (extension.ToLower())
            {
                case ".avi":
                case ".wmv":
                case ".mpg":
                case ".mov":
                case ".mp4":
                    fileType = "video";
                    break;
                case ".jpg":
                case ".png":
                case ".bmp":
                    fileType = "image";
                    break;
                case ".pps":
                case ".ppt":
                case ".pptx":
                    fileType = "ppt";
                    break;
                case ".doc":
                case ".docx":
                    fileType = "word";
                    break;
                case ".xlsx":
                case ".xls":
                    fileType = "excel";
                    break;
                case ".pdf":
                    fileType = "pdf";
                    break;
                default:
                    break;
            }
            return fileType;
        }
    }
}
