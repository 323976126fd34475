/*
 * Relative path with '/' separators; its Append overload for RelativePath returns a UnityPath.
 */
using System.IO;

namespace DallaVo.Io.Path
{
	public class UnityPath : BaseRelativePath< UnityPath > 
	{
		public UnityPath( string pathString ) :
			base( '/', pathString )
		{
		}
		
		protected override UnityPath CreatePathFromString( string pathString )
		{
			return new UnityPath( pathString );
		}

		public UnityPath Append( RelativePath pathToAppend )
		{
			return new UnityPath( CombinePathStrings( pathToAppend ) );
		}
	}
}
