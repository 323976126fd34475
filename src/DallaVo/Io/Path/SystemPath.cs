/*
 * Absolute file-system path with shortcuts to the process's current folder and to Unity's data,
 * persistent-data, streaming-assets and temporary-cache folders.
 */
using UnityEngine;
using System.IO;

namespace DallaVo.Io.Path
{
	public class SystemPath : BaseAbsolutePath< SystemPath >
	{
		private static SystemPath currentPath;
		public static SystemPath CurrentPath
		{
			get
			{
				// Cached on first use, so a later change of the process's current directory is not
				// reflected.
				if(currentPath == null)
				{
					currentPath = new SystemPath( System.IO.Directory.GetCurrentDirectory() );
				}
				return currentPath;
			}
		}

		private static SystemPath dataPath;
		public static SystemPath DataPath
		{
			get
			{
				if(dataPath == null)
				{
					dataPath = new SystemPath(Application.dataPath);
				}
				return dataPath;
			}
		}

		/// <summary>
		/// Persistent data is split into the Data and Logs subfolders beneath
		/// Application.persistentDataPath.
		/// </summary>
		private static SystemPath GetPersistentDataPath( string category )
		{
			var path = new SystemPath( Application.persistentDataPath );
			return path.AppendRelativePath( category );
		}

		public static SystemPath PersistentDataPath
		{
			// Not cached: each read builds a new path and calls Directory.EnsureExists again.
			get
			{
				var persistedPath = GetPersistentDataPath( "Data" );
				Directory.EnsureExists( persistedPath );
				return persistedPath;
			}
		}

		public static SystemPath LogPath
		{
			get
			{
				var logPath = GetPersistentDataPath( "Logs" );
				Directory.EnsureExists( logPath );
				return logPath;
			}
		}

		private static SystemPath streamingAssetsPath;
		public static SystemPath StreamingAssetsPath
		{
			get
			{
				if(streamingAssetsPath == null)
				{
					streamingAssetsPath = new SystemPath(Application.streamingAssetsPath);
				}
				return streamingAssetsPath;
			}
		}
		
		private static SystemPath temporaryCachePath;
		public static SystemPath TemporaryCachePath
		{
			get
			{
				if(temporaryCachePath == null)
				{
					temporaryCachePath = new SystemPath(Application.temporaryCachePath);
				}
				return temporaryCachePath;
			}
		}

		public SystemPath( string pathString ) :
			base( pathString )
		{
		}

		/// <summary>
		/// Path.GetFullPath resolves the relative string against the process's current directory.
		/// </summary>
		public static SystemPath CreateFullPath( BaseRelativePath relativePath )
		{
			var fullPathString = BasePath.GetFullPathString( relativePath );
			return new SystemPath( fullPathString );
		}

		protected override SystemPath CreatePathFromString( string pathString )
		{
			return new SystemPath( pathString );
		}
	}
}
