/*
 * Keeps a single persistent component that tracks the screen size against a 1024x768 reference
 * layout. Instance finds an existing one or creates a GameObject kept across scene loads. Awake
 * seeds the values with the reference size, and each Update recomputes them and posts
 * GUILayoutEvents.Changed via Messenger whenever the actual screen size differs.
 */
using UnityEngine;


public class GUILayoutManager : MonoBehaviour
{
	//The proper screen width for the current project
	public float screenWidth { get; private set; }

	//The proper screen height for the current project
	public float screenHeight { get; private set; }

	//The ratio between the proper screen width and the current screen width
	public float widthRatio { get; private set; }

	//The ratio between the proper screen height and the current screen height
	public float heightRatio { get; private set; }

	//The aspect ratio for the current screen dimensions
	public float aspectRatio { get; private set; }

	//The size of one pixel on the screen
	public float pixelRatio { get; private set; }

	//Reference screen width
	public const float SCREEN_WIDTH = 1024.0f;

	//Reference screen height
	public const float SCREEN_HEIGHT = 768.0f;

	//Aspect and pixel ratios of the reference screen
	public const float ASPECT_RATIO = 1.3333334f;
	/// <summary>
	/// Equals 2 / 768; the pixelRatio from UpdateScreenLayout likewise reduces to 2 / height.
	/// </summary>
	public const float PIXEL_RATIO = 0.0026041667f;

	private static GUILayoutManager _instance;
	public static GUILayoutManager Instance
	{
		get
		{
			if( !_instance ) {
				_instance = (GUILayoutManager)FindObjectOfType( typeof( GUILayoutManager ) );

				if( !_instance ) {
					GameObject go = new GameObject( "GUILayoutManager" );
					_instance = go.AddComponent<GUILayoutManager>();

					DontDestroyOnLoad( go );
				}
			}

			return _instance;
		}
	}


	private void Awake()
	{
		// Until the first Update all ratios are 1, even on a differently sized screen.
		UpdateScreenLayout( SCREEN_WIDTH, SCREEN_HEIGHT );
	}


	private void Update()
	{
		if( screenWidth != Screen.width || screenHeight != Screen.height ) {
			UpdateScreenLayout( Screen.width, Screen.height );

			Messenger<GUILayoutEvents>.postMessage( GUILayoutEvents.Changed );
		}
	}


	private void UpdateScreenLayout( float width, float height )
	{
		this.screenWidth = width;
		this.screenHeight = height;
		// At 1280x720: widthRatio 1.25, heightRatio 0.9375, aspectRatio about 1.778, pixelRatio
		// about 0.00278.
		this.widthRatio = this.screenWidth / SCREEN_WIDTH;
		this.heightRatio = this.screenHeight / SCREEN_HEIGHT;
		this.aspectRatio = screenWidth / screenHeight;
		this.pixelRatio = 2.0f * aspectRatio / screenWidth;
	}

}
