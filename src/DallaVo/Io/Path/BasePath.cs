/*
 * Holds a path string normalised to one directory separator and supplies the string operations
 * shared by all path types: combining, splitting, finding the folder, file name and extension,
 * making temporary names, and comparing case-insensitively. Subclasses choose the separator and
 * wrap each resulting string in their own type. Only pathString is marked for serialisation.
 */
using System;
using System.IO;
using System.Text;
using DallaVo.Serialisation;

namespace DallaVo.Io.Path
{
	[SerialiseOptIn]
	public abstract class BasePath : IEquatable< BasePath >, IComparable
	{
		protected const char LinuxDirectorySeparator = '/';
		protected const char WindowsDirectorySeparator = '\\';

		[SerialiseInclude]
		protected string pathString {get; private set;}

		protected readonly char DirectorySeparator;

		private static readonly Random TemporaryRandom = new Random();

		/// <summary>
		/// Static accessor that lets code outside the path classes read the protected string.
		/// </summary>
		public class Manipulator
		{
			public static string GetAsString( BasePath path )
			{
				return path.pathString;
			}
		}

		protected BasePath()
		{
		}

		protected BasePath( char directorySeparator, string pathString )
		{
			// Assigned before validation because the virtual ValidateAndFixupPathString switches
			// on the separator, so overrides also see it set.
			DirectorySeparator = directorySeparator;
			this.pathString = ValidateAndFixupPathString( pathString );
		}

		/// <summary>
		/// Rejects characters from GetInvalidPathChars and turns every separator of the other style
		/// into this path's own; with '/', for example, a\b/c becomes a/b/c. Any other separator
		/// throws.
		/// </summary>
		protected virtual string ValidateAndFixupPathString( string pathStringToFix )
		{
			var invalidChars = System.IO.Path.GetInvalidPathChars();
			if( pathStringToFix.IndexOfAny( invalidChars ) >= 0 )
			{
				throw new ArgumentException( "Path '" + pathStringToFix + "' has invalid path-characters." );
			}

			switch( DirectorySeparator )
			{
				case LinuxDirectorySeparator:
					return pathStringToFix.Replace( WindowsDirectorySeparator, LinuxDirectorySeparator );

				case WindowsDirectorySeparator:
					return pathStringToFix.Replace( LinuxDirectorySeparator, WindowsDirectorySeparator );

				default:
					throw new ArgumentException( "Invalid directory separator '" + DirectorySeparator + "' specified for path-type " + GetType() );
			}
		}

		/// <summary>
		/// An empty or "." side yields the other side unchanged, so . plus b gives b; otherwise a
		/// plus b gives a/b with this path's separator.
		/// </summary>
		protected string CombinePathStrings( BasePath pathToAppend )
		{
			var pathToAppendString = pathToAppend.pathString;

			if( string.IsNullOrEmpty( pathString ) || pathString.Equals( "." ) )
			{
				return pathToAppendString;
			}

			if( string.IsNullOrEmpty( pathToAppendString ) || pathToAppendString.Equals( "." ) )
			{
				return pathString;
			}

			return pathString + DirectorySeparator + pathToAppendString;
		}

		protected static string GetFullPathString( BasePath relativePath )
		{
			return System.IO.Path.GetFullPath( relativePath.pathString );
		}

		/// <summary>
		/// Returns everything before the last separator, so a/b/c.txt gives a/b, and an empty
		/// string when there is no separator.
		/// </summary>
		protected string GetDirectoryString()
		{
			var lastIndex = pathString.LastIndexOf( DirectorySeparator );
			return lastIndex >= 0 ? pathString.Substring( 0, lastIndex ) : "";
		}

		/// <summary>
		/// Appends a dot and a random non-negative int, so save.json may become save.json.1234, in
		/// the same folder as the original.
		/// </summary>
		protected string GetTemporaryPathString()
		{
			int random;
			lock( TemporaryRandom )
			{
				random = TemporaryRandom.Next();
			}
			var randomPart = random.ToString();

			return pathString + "." + randomPart;
		}

		protected static string CombineDirectories( char directorySeparator, string[] directories )
		{
			return CombineDirectories( directorySeparator, directories, directories.Length );
		}

		/// <summary>
		/// Joins the first length entries with the separator; directories[0] is always read, so an
		/// empty array throws IndexOutOfRangeException.
		/// </summary>
		protected static string CombineDirectories( char directorySeparator, string[] directories, int length )
		{
			var builder = new StringBuilder( directories[ 0 ] );
			for( var i = 1; i < length; ++i )
			{
				builder.Append( directorySeparator );
				builder.Append( directories[ i ] );
			}

			return builder.ToString();
		}

		/// <summary>
		/// One leading separator is dropped first, so /a/b splits into a and b without an empty
		/// first entry; a trailing separator still gives an empty last entry.
		/// </summary>
		public string[] Split()
		{
			var slashIndex = new char[] { DirectorySeparator };

			var pathStringToSplit = pathString.StartsWith( DirectorySeparator.ToString() ) ?
				pathString.Substring( 1, pathString.Length - 1 ) :
				pathString;

			return pathStringToSplit.Split( slashIndex );
		}

		/// <summary>
		/// True when the file name starts with a dot. Throws when the path ends in a separator and
		/// so has no file name.
		/// </summary>
		public bool Hidden
		{
			get
			{
				var fileName = GetFilename();
				if( string.IsNullOrEmpty( fileName ) )
				{
					throw new InvalidOperationException( "File name is empty" );
				}

				return fileName[ 0 ] == '.';
			}
		}

		public string GetFilename()
		{
			var lastSlashIndex = pathString.LastIndexOf( DirectorySeparator );
			if( lastSlashIndex >= 0 )
			{
				return pathString.Substring( lastSlashIndex + 1 );
			}
			else
			{
				return pathString;
			}
		}

		/// <summary>
		/// Cuts at the last dot only, so archive.tar.gz gives archive.tar here and gz from
		/// GetExtension, and .profile gives an empty name.
		/// </summary>
		public string GetFilenameMinusExtension()
		{
			var filename = GetFilename();
			var lastDotIndex = filename.LastIndexOf( '.' );
			if( lastDotIndex >= 0 )
			{
				return filename.Substring( 0, lastDotIndex );
			}
			else
			{
				return filename;
			}
		}

		public string GetExtension()
		{
			var filename = GetFilename();
			var lastDotIndex = filename.LastIndexOf( '.' );
			if( lastDotIndex >= 0 )
			{
				return filename.Substring( lastDotIndex + 1 );
			}
			else
			{
				return "";
			}
		}

		public override bool Equals( object otherObject )
		{
			var otherPath = otherObject as BasePath;
			return otherPath != null && Equals( otherPath );
		}

		public override int GetHashCode()
		{
			return pathString.ToLower().GetHashCode();
		}

		public int CompareTo( object otherObject )
		{
			var otherPath = otherObject as BasePath;

			var ourType = GetType();
			var otherType = otherPath.GetType();

			if( ourType.Equals( otherType ) )
			{
				var ourString = pathString.ToLower();
				var otherString = otherPath.pathString.ToLower();
				return ourString.CompareTo( otherString );
			}
			else
			{
				throw new ArgumentException( "Cannot compare path of type: " + ourType + ": with path of type: " + otherType );
			}
		}

		/// <summary>
		/// Equal when both paths are the same concrete type and their lower-cased strings match;
		/// paths of different types throw ArgumentException instead of returning false.
		/// </summary>
		public bool Equals( BasePath other )
		{
			var ourType = GetType();
			var otherType = other.GetType();

			if( ourType.Equals( otherType ) )
			{
				var ourString = pathString.ToLower();
				var otherString = other.pathString.ToLower();
				return ourString.Equals( otherString );
			}
			else
			{
				throw new ArgumentException( "Cannot test whether paths are equal because they're of different types." );
			}
		}

		public override string ToString()
		{
			return string.Format( "[{0}: {1}]", GetType(), pathString );
		}
	}
}
