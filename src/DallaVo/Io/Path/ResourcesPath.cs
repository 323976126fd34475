/*
 * Unity path that can be rewritten as the string relative to its nearest enclosing folder named
 * resources, with the file extension removed.
 */
using System;
using System.Text;

namespace DallaVo.Io.Path
{
	public class ResourcesPath : UnityPath
	{
		private const string resourcesString = "resources";

		public class Manipulator : BasePath.Manipulator
		{
			public static string GetAsString( ResourcesPath path )
			{
				var filename = path.GetFilenameMinusExtension();
				var parts = path.Split();
				var directorySeparator = path.DirectorySeparator;

				var lastElementIndex = parts.Length - 1;
				// Searches from the end, so the innermost resources folder wins, compared
				// case-insensitively. Example: Assets/Resources/Ui/Icon.png splits into four
				// parts. At i=2 it finds Resources at parts[1], appends Ui/ and then Icon, giving
				// Ui/Icon.
				for( var i = lastElementIndex; i > 0; --i )
				{
					if( string.Compare( parts[ i - 1 ], resourcesString, true) == 0 )
					{
						// Resources root located, build resources path string
						var resourcesPathString = new StringBuilder();
						for( var j = i; j < lastElementIndex; ++j )
						{
							var pathPart = parts[ j ];
							resourcesPathString.Append( pathPart );
							resourcesPathString.Append( directorySeparator );
						}

						resourcesPathString.Append( filename );

						return resourcesPathString.ToString();
					}
				}

				throw new InvalidOperationException( "Specified path does not contain a 'Resources' folder - " + BasePath.Manipulator.GetAsString( path ) );
			}
		}

		public ResourcesPath( string pathString ) :
			base( pathString )
		{
		}
		
		public new ResourcesPath GetDirectory()
		{
			var directoryPathString = GetDirectoryString();
			return new ResourcesPath( directoryPathString );
		}
	}
}
