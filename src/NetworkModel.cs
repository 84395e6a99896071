/*
 * Sends a save request with an id field and a signature to the game server, then reads the XML
 * reply. Awake publishes the component as the static instance. Save builds the form and starts the
 * upload as a coroutine, which waits for the response before parsing it. The signature is the MD5
 * of a computed integer followed by the id.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;


public class NetworkModel : MonoBehaviour
{
	private const string SAVE_URL = "save.php";

	private const string FACEBOOK_FIELD = "facebook_id";
	private const string SIGNATURE_FIELD = "signature";
	private const int KEY = 8088;

	public string facebookID { get; private set; }


	public static NetworkModel Instance { get; private set; }

	void Awake ()
	{
		Instance = this;
	}


	public void Save ()
	{
		WWWForm postData = new WWWForm();
		postData.AddField( FACEBOOK_FIELD, "123456478945646" );
		
		postData.AddField( SIGNATURE_FIELD, GenerateSignature( "123456478945646" ) );
		
		StartCoroutine ( SavePlayerData( postData ) );
	}
	
	
	private IEnumerator SavePlayerData ( WWWForm postData )
	{	
		WWW loader = new WWW( Config.serverURL + SAVE_URL, postData );
		// Yielding the WWW suspends the coroutine until the request finishes.
		yield return loader;
		
		// When the request fails, the reply is not read.
		if ( loader.error == null )
		{
			TinyXmlReader reader = new TinyXmlReader( loader.text );
			while ( reader.Read() )
			{
				if ( reader.CheckContent( "result" ) )
				{
				}
			}
		}
	}
	
	
	private string GenerateSignature ( string facebookID )
	{
		float floatScore = 77;
		float facebookIDInFloat = 14558.399f;
		float keyInFloat = (float)KEY;
		float lastAddition = 1817104;
		// Add all the floats together and floor to int it.
		int intOfSignature = (int)Mathf.Floor( floatScore ) + (int)Mathf.Floor( facebookIDInFloat ) + (int)Mathf.Floor( keyInFloat ) + (int)Mathf.Floor( lastAddition );
		string finalString = string.Empty;
		// Put parts of signature together.
		finalString += intOfSignature;
		finalString += facebookID;
		return MD5Hash( finalString );
	}
	
	
	public static string MD5Hash ( string input )
	{
		MD5 md5 = MD5.Create();
		byte[] hash = md5.ComputeHash( System.Text.Encoding.Default.GetBytes( input ) );
		StringBuilder sb = new StringBuilder();
		for ( int i = 0; i < hash.Length; i++ )
		{
			// The "x2" format gives two lowercase hex digits per byte, so the 16-byte hash becomes
			// 32 characters.
			sb.Append( hash[i].ToString( "x2" ) );
		}
		return sb.ToString();
	}
}
