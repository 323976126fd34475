/*
 * Wraps System.IO.File so that callers pass SystemPath values instead of strings. Each method
 * turns the path into its raw string through BasePath.Manipulator.GetAsString and forwards it to
 * the matching System.IO.File call. Only the attribute methods translate
 * System.IO.FileNotFoundException into this namespace's own FileNotFoundException. Every other
 * method lets the framework's exceptions through unchanged.
 */
using System;
using System.IO;
using DallaVo.Io.Path;


namespace DallaVo.Io
{
	public class FileNotFoundException : System.IO.FileNotFoundException
	{
		/// <summary>
		/// Copies the message, file name and inner exception from the caught exception. The caught
		/// exception itself is not attached as the inner one, so its stack trace is not carried
		/// over.
		/// </summary>
		public FileNotFoundException( System.IO.FileNotFoundException exception )
			:
			base( exception.Message, exception.FileName, exception.InnerException )
		{
		}
	}

	public static class File
	{
		/// <summary>
		/// Conversion goes by member name: ToString yields the name and Enum.Parse looks it up in
		/// System.IO.FileAttributes, so a name missing there makes Parse throw ArgumentException.
		/// </summary>
		internal static System.IO.FileAttributes ConvertToSystemFileAttributes( FileAttributes attributes )
		{
			return (System.IO.FileAttributes)Enum.Parse( typeof( System.IO.FileAttributes ), attributes.ToString() );
		}

		/// <summary>
		/// System.IO.FileAttributes is a flags enum, so a combined value such as ReadOnly | Hidden
		/// becomes "ReadOnly, Hidden". Parse rebuilds it only if each of those names exists in the
		/// target enum.
		/// </summary>
		internal static FileAttributes ConvertToFileAttributes( System.IO.FileAttributes attributes )
		{
			return (FileAttributes)Enum.Parse( typeof( FileAttributes ), attributes.ToString() );
		}

		public static void SetAttributes( SystemPath path, FileAttributes attributes )
		{
			try
			{
				System.IO.File.SetAttributes( BasePath.Manipulator.GetAsString( path ), ConvertToSystemFileAttributes( attributes ) );
			}
			catch( System.IO.FileNotFoundException exception )
			{
				throw new FileNotFoundException( exception );
			}
		}

		public static FileAttributes GetAttributes( SystemPath path )
		{
			try
			{
				return ConvertToFileAttributes( System.IO.File.GetAttributes( BasePath.Manipulator.GetAsString( path ) ) );
			}
			catch( System.IO.FileNotFoundException exception )
			{
				throw new FileNotFoundException( exception );
			}
		}

		public static System.IO.FileStream OpenRead( SystemPath path )
		{
			return System.IO.File.OpenRead( BasePath.Manipulator.GetAsString( path ) );
		}

		public static byte[] ReadAllBytes( SystemPath path )
		{
			return System.IO.File.ReadAllBytes( BasePath.Manipulator.GetAsString( path ) );
		}

		public static string ReadAllText( SystemPath path )
		{
			return System.IO.File.ReadAllText( BasePath.Manipulator.GetAsString( path ) );
		}

		/// <summary>
		/// OpenWrite opens an existing file without truncating it, so writing fewer bytes than it
		/// held leaves the old tail in place; WriteAllBytes and WriteAllText overwrite the file
		/// completely.
		/// </summary>
		public static System.IO.FileStream OpenWrite( SystemPath path )
		{
			return System.IO.File.OpenWrite( BasePath.Manipulator.GetAsString( path ) );
		}

		public static void WriteAllBytes( SystemPath path, byte[] bytes )
		{
			System.IO.File.WriteAllBytes( BasePath.Manipulator.GetAsString( path ), bytes );
		}

		public static void AppendAllText( SystemPath path, string text )
		{
			System.IO.File.AppendAllText( BasePath.Manipulator.GetAsString( path ), text );
		}

		public static StreamWriter AppendText( SystemPath path )
		{
			return System.IO.File.AppendText( BasePath.Manipulator.GetAsString( path ) );
		}

		public static void WriteAllText( SystemPath path, string text )
		{
			System.IO.File.WriteAllText( BasePath.Manipulator.GetAsString( path ), text );
		}

		public static StreamWriter CreateText( SystemPath path )
		{
			return System.IO.File.CreateText( BasePath.Manipulator.GetAsString( path ) );
		}

		public static bool Exists( SystemPath path )
		{
			return System.IO.File.Exists( BasePath.Manipulator.GetAsString( path ) );
		}

		public static void Copy( SystemPath sourcePath, SystemPath destinationPath, bool overwrite = false )
		{
			var path = BasePath.Manipulator.GetAsString( sourcePath );
			var destination = BasePath.Manipulator.GetAsString( destinationPath );
			System.IO.File.Copy( path, destination, overwrite );
		}

		public static void Delete( SystemPath path )
		{
			System.IO.File.Delete( BasePath.Manipulator.GetAsString( path ) );
		}

		/// <summary>
		/// System.IO.File.Move fails when the destination already exists, which is why FileManager
		/// uses it only when the target is absent and uses Replace otherwise.
		/// </summary>
		public static void Move( SystemPath sourcePath, SystemPath destinationPath )
		{
			var path = BasePath.Manipulator.GetAsString( sourcePath );
			var destination = BasePath.Manipulator.GetAsString( destinationPath );
			System.IO.File.Move( path, destination );
		}

		/// <summary>
		/// A null backup path is passed through as null, which tells System.IO.File.Replace to keep
		/// no backup; the destination must already exist or Replace throws.
		/// </summary>
		public static void Replace( SystemPath sourcePath, SystemPath destinationPath, SystemPath destinationBackupPath )
		{
			var source = BasePath.Manipulator.GetAsString( sourcePath );
			var destination = BasePath.Manipulator.GetAsString( destinationPath );

			if( destinationBackupPath == null )
			{
				System.IO.File.Replace( source, destination, null );
			}
			else
			{
				var destinationBackup = BasePath.Manipulator.GetAsString( destinationBackupPath );
				System.IO.File.Replace( source, destination, destinationBackup );
			}
		}
	}
}
