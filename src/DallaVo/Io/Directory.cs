using DallaVo.Io.Path;

namespace DallaVo.Io
{
	/// <summary>
	/// Wraps System.IO.Directory so that callers pass SystemPath values instead of strings.
	/// </summary>
	public static class Directory
	{
		public static void CreateDirectory( SystemPath path )
		{
			System.IO.Directory.CreateDirectory( BasePath.Manipulator.GetAsString( path ) );
		}

		/// <summary>
		/// Creates the directory when it does not exist yet.
		/// </summary>
		public static void EnsureExists( SystemPath path )
		{
			string pathString = BasePath.Manipulator.GetAsString( path );

			if( !System.IO.Directory.Exists( pathString ) )
			{
				System.IO.Directory.CreateDirectory( pathString );
			}
		}
	}
}
