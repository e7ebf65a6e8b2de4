/*
 * Builds per-platform file paths beside the app's data folders and writes or reads whole text
 * files there as UTF-8, swallowing every I/O error. Reading a file that cannot be opened creates
 * it empty.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class FilePathLocation
{
	public FilePathLocation( ) { ; }

	public static void SetWriteFile( string filename, string str)
	{
		string path = pathForDocumentsFile( filename );

		try
		{
			// FileMode.Create overwrites any existing file, and GetBytes adds no byte-order mark,
			// so the file holds only the encoded text.
			FileStream file = new FileStream( path, FileMode.Create, FileAccess.Write );
			var 
				tt = new UTF8Encoding( true );
			byte[] info = tt.GetBytes( str );
			file.Write(info, 0, info.Length);

			file.Close();

		}
		catch
		{
		}   
	}

    public static string GetReadFile( string filename )
    {
		string retstr = string.Empty;
		string path = pathForDocumentsFile( filename );

		try
		{
			using ( var streamReader = new StreamReader( path, Encoding.UTF8, true ) )
			{
				retstr = streamReader.ReadToEnd( );
				streamReader.Close( );
			}
		}
		catch
		{
			// On any failure, such as a missing file, an empty file is written and the method
			// returns an empty string.
			SetWriteFile( filename, string.Empty );
		}
      
		return retstr;
    }

	public static string pathForDocumentsFile( string fileName )
	{
		string path = string.Empty;
		
		if ( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			// Trims the last five characters and then the last path segment: for example,
			// /x/App/Data becomes /x/App, then /x, giving /x/Documents/name.
			path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/'));

			return Path.Combine(Path.Combine(path, "Documents"), fileName);
		}
		else if (Application.platform == RuntimePlatform.Android) 
		{
			path = Application.persistentDataPath;
			// Uses the parent folder of persistentDataPath here, and of dataPath in the branch
			// below.
			path = path.Substring(0, path.LastIndexOf('/'));
			
			return Path.Combine( path, fileName );
		}
		else
		{
			path = Application.dataPath;
			path = path.Substring(0, path.LastIndexOf('/'));
			
			return Path.Combine(path, fileName);
		}
	}

	public static string pathForStreamingAssetsFolder( string fileName )
	{
		string path = string.Empty;
		path = Application.streamingAssetsPath + "/";

		return Path.Combine(path, fileName);
	}
}
