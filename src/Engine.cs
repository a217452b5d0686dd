/*
 * Bootstraps the game from one scene object: it publishes itself as the static instance and caps
 * the frame rate in Awake. In Start it creates the managers and a Context component, then forwards
 * every frame, fixed step and app lifecycle callback to that Context.
 */
using UnityEngine;
using DG.Tweening;

public class Engine : MonoBehaviour
{
    public iOSManagers ManageriOS { get; private set; }

    Context context;
    MetadataManager metadataManager;

    public static Engine Instance { get; private set; }

    public void Awake()
    {
		Instance = this;
		Application.targetFrameRate = 30;
    }

    public void Start()
    {
        DOTween.Init (true);

		metadataManager = new MetadataManager ();
        ManageriOS = new iOSManagers();
		context = gameObject.AddComponent<Context>();
		context.Create(this);
		
        ManageriOS.LoginToGameCenter();
    }

	public void Update()
	{
		float deltaTime = Time.deltaTime;

		// The regular update runs before the always-on update each frame, and both get the same
		// frame delta.
		context.DoUpdate (deltaTime);
		context.DoAlwaysOnUpdate (deltaTime);
	}

	public void LateUpdate()
	{
		float deltaTime = Time.deltaTime;

		context.DoLateUpdate (deltaTime);
	}

	public void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;

		context.DoFixedUpdate (fixedDeltaTime);
	}

	public void OnApplicationFocus(bool hasFocus)
	{
		// context is assigned only in Start, so a lifecycle callback that arrives before Start is
		// ignored instead of touching null.
		if (context != null) 
		{
			context.OnGameFocusChanged (hasFocus);
		}
	}

	public void OnApplicationPause(bool isPaused)
	{
		if (context != null) 
		{
			context.OnGamePause (isPaused);
		}
	}

	public void OnApplicationQuit()
	{
		if (context != null) 
		{
			context.OnGameQuit ();
		}
	}
}
