using System;
using System.Collections;
using DallaVo.Io.Path;
using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Cross platform helper class for social sharing.
    /// </summary>
    /// <remarks>
    /// This class provides a cross platform-interface for the application to
    /// use to share things on social platforms.
    /// </remarks>
    public static class SocialSharingHelper
    {
        /// <summary>
        /// Shares an image.
        /// </summary>
        /// <param name="body">Body of share</param>
        /// <param name="subject">Subject of share</param>
        /// <param name="imagePath">Image path of share as SystemPath</param>
        /// <remarks>
        /// This method will open a platform specific share modal for image
        /// sharing.
        /// </remarks>
        public static void ShareImage (
            string body,
            string subject,
            SystemPath imagePath
        )
        {
            string asStr =
                BasePath.Manipulator.GetAsString( imagePath );

            Share(
                body, subject, true,
                "Select app to share with",
                null, asStr
            );
        }

        static void Share (
            string body, string subject, bool chooser, string chooserText,
            string url = null, params string[] filePathList
        )
        {
            // Android social sharing.
            ShareAndroid( body, subject, chooser, chooserText, url, filePathList );
        }

        static void ShareAndroid (
            string body, string subject, bool chooser, string chooserText,
            string url, string[] filePathList
        )
        {
            // Get Intent class, create new Intent.
            AndroidJavaClass intentClass =
                new AndroidJavaClass( "android.content.Intent" );

            AndroidJavaObject intentObject =
                new AndroidJavaObject( "android.content.Intent" );

            // Configure the Intent.
            intentObject.Call<AndroidJavaObject>( "setAction",
                intentClass.GetStatic<string>( "ACTION_SEND_MULTIPLE" )
            );
            intentObject.Call<AndroidJavaObject>( "setType", "*/*" );
            intentObject.Call<AndroidJavaObject>( "putExtra",
                intentClass.GetStatic<string>( "EXTRA_SUBJECT" ), subject
            );
            intentObject.Call<AndroidJavaObject>( "putExtra",
                intentClass.GetStatic<string>( "EXTRA_TEXT" ), body
            );

            // Let's apply URL or file(s) if specified.
        if( !string.IsNullOrEmpty( url ) )
        {
            AndroidJavaClass uriClass =
                new AndroidJavaClass( "android.net.Uri" );
            AndroidJavaObject uriObject =
                uriClass.CallStatic<AndroidJavaObject>( "parse", url );
        
            intentObject.Call<AndroidJavaObject>( "putExtra",
                intentClass.GetStatic<string>( "EXTRA_STREAM" ), uriObject
            );
        }
        else if( filePathList != null )
        {
            // Create our imageList.
            AndroidJavaClass uriClass =
                new AndroidJavaClass( "android.net.Uri" );
            AndroidJavaObject imageList = new AndroidJavaObject( "java.util.ArrayList" );
            for( int i = 0; i < filePathList.Length; i++ )
            {
                // Create image class.
                AndroidJavaObject fileUriObject =
                    uriClass.CallStatic<AndroidJavaObject>( "parse", "file://" + filePathList[i] );
                    
                imageList.Call<bool>( "add", fileUriObject );
            }
            
            intentObject.Call<AndroidJavaObject>( "putParcelableArrayListExtra",
                intentClass.GetStatic<string>( "EXTRA_STREAM" ), imageList
            );
        }
        // Fetch relevant context ref.
        AndroidJavaObject unityPlayer =
            new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );

        AndroidJavaObject activityContext = unityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" );

        // Dispatch intent.
        if( chooser )
        {
            // Invoke chooser.
            AndroidJavaObject chooserIntent =
                intentClass.CallStatic<AndroidJavaObject>( "createChooser",
                intentObject, chooserText
            );
            activityContext.Call( "startActivity", chooserIntent );
        }
        else
        {
            // Run without chooser.
            activityContext.Call( "startActivity", intentObject );
        }

        }
    }
}
