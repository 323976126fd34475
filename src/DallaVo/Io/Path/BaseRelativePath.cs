/*
 * The non-generic base lets any relative path be passed as an argument. The generic one mirrors
 * BaseAbsolutePath so that its operations return the concrete subclass.
 */
using System.IO;

namespace DallaVo.Io.Path
{
	public abstract class BaseRelativePath : BasePath
	{
		protected BaseRelativePath() :
			base()
		{
		}

		protected BaseRelativePath( char directorySeparator, string pathString ) :
			base( directorySeparator, pathString )
		{
		}
	}

	/// <summary>
	/// Keeps the base validation without an emptiness check, so an empty string is accepted, and
	/// Append treats an empty side as no change.
	/// </summary>
	public abstract class BaseRelativePath< TPath > : BaseRelativePath, IPathManipulation< TPath >
		where TPath : BaseRelativePath< TPath >
	{
		protected BaseRelativePath() :
			base()
		{
		}

		protected BaseRelativePath( char directorySeparator, string pathString ) :
			base( directorySeparator, pathString )
		{
		}

		protected abstract TPath CreatePathFromString( string pathString );

		public TPath Append( BaseRelativePath pathToAppend )
		{
			var combinedPath = CombinePathStrings( pathToAppend );
			return CreatePathFromString( combinedPath );
		}

		public TPath AppendRelativePath( string pathStringToAppend )
		{
			var relativePathToAppend = new RelativePath( pathStringToAppend );

			return Append( relativePathToAppend );
		}

		public TPath CreateTemporary()
		{
			var temporaryPathString = GetTemporaryPathString();
			return CreatePathFromString( temporaryPathString );
		}

		public TPath GetDirectory()
		{
			var directoryPathString = GetDirectoryString();
			return CreatePathFromString( directoryPathString );
		}
	}
}
