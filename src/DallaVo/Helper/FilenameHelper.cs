/*
 * Gives the file:// url of a local file's SystemPath, for loading the file through a web request.
 */
using System;
using DallaVo.Io.Path;

namespace DallaVo.Helper
{
    public static class FilenameHelper
    {
        /// <summary>
        /// The file:// url of a local file, for loading it through a web request.
        /// </summary>
        public static string GetFileUrl(SystemPath path)
        {
            return new Uri(BasePath.Manipulator.GetAsString(path)).AbsoluteUri;
        }
    }
}
