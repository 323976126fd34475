/*
 * Base for absolute path types. It always uses the platform's directory separator and builds
 * results through the subclass's CreatePathFromString, so Append, CreateTemporary and GetDirectory
 * return the concrete type, such as SystemPath.
 */
using System;

namespace DallaVo.Io.Path
{
	public abstract class BaseAbsolutePath< TPath > : BasePath, IPathManipulation< TPath >
		where TPath : BaseAbsolutePath< TPath >
	{
		protected BaseAbsolutePath( string pathString ) :
			base( System.IO.Path.DirectorySeparatorChar, pathString )
		{
		}

		/// <summary>
		/// An empty string is rejected before the shared checks, so GetDirectory on a path with no
		/// separator, or with only a leading one, throws ArgumentException.
		/// </summary>
		protected override string ValidateAndFixupPathString( string pathStringToFix )
		{
			if( pathStringToFix.Length > 0 )
			{
				return base.ValidateAndFixupPathString( pathStringToFix );
			}
			else
			{
				throw new ArgumentException( "Cannot specify empty strings when using path-type " + GetType() );
			}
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
