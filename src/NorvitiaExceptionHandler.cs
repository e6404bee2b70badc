/*
 * Reports Unity errors and exceptions, plus crashes passed to CrashLog, by posting each distinct
 * one as a form to a remote error-log endpoint. HandleLog is hooked to
 * Application.logMessageReceived while enabled, and CrashLog routes through it with extra data
 * set. Messages are dropped once five entries are recorded, when the same error, stack and data
 * were already seen, or when the device has no network.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NorvitiaExceptionHandler : MonoBehaviour
{
	/// <summary>
	/// Once this many distinct entries are recorded, HandleLog sends nothing more for the life of
	/// the object.
	/// </summary>
	public const int LIMIT_CRASHES = 5;

	List<string> LoggedExceptions = new List<string>();

	public string output = string.Empty;
	public string stack = string.Empty;
	public string result = string.Empty;
	public string data = string.Empty;

	static NorvitiaExceptionHandler s_Instance = null;
	public static NorvitiaExceptionHandler Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType( typeof( NorvitiaExceptionHandler ) ) as NorvitiaExceptionHandler;

				if (s_Instance == null)
					if (Application.isEditor)
						Debug.Log( "Could not locate a NorvitiaExceptionHandler object. You have to have exactly one NorvitiaExceptionHandler in the scene." );
			}

			return s_Instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad( gameObject );

		LoggedExceptions.Clear();
	}

	void OnEnable()
	{
		Application.logMessageReceived += HandleLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;
	}

	public void CrashLog(string error, string stackTrace, string extraData )
	{
		data = extraData;

		// StartCoroutine runs ThreadLogError up to its first yield right away, so the form
		// captures data before the next line clears it.
		HandleLog( error, stackTrace, LogType.Exception );
		
		data = string.Empty;
	}

	void HandleLog( string error, string stackTrace, LogType type )
	{
		// These fields change on every log message, including ones filtered out below.
		output = type.ToString() + ": " + error;
		stack = stackTrace;
		result = string.Empty;

		if (LoggedExceptions.Count >= LIMIT_CRASHES)
			return;

		if (type != LogType.Error && type != LogType.Exception)
			return;

		if (error.Contains("Call connect() and wait for onConnected()"))
			return;

		// The key joins error, stack and data, so the same error with different data counts as
		// new.
		if (LoggedExceptions.Contains(error + "-" + stackTrace + "-" + data))
			return;
		else
			LoggedExceptions.Add(error + "-" + stackTrace + "-" + data);

		if (Application.internetReachability != NetworkReachability.NotReachable)
			StartCoroutine( ThreadLogError(error, stackTrace) );
	}

	System.Collections.IEnumerator ThreadLogError(string error, string stackTrace)
	{
		WWWForm form = new WWWForm();
		// Count is 1 only for the first entry recorded, which gets the prefix.
		form.AddField("Error", ((LoggedExceptions.Count == 1) ? "First -> " : string.Empty ) + error);
		form.AddField("StackTrace", stackTrace);
		form.AddField("Key", "YOUR_ERROR_LOG_KEY");
		form.AddField("Data", data);
		form.AddField("Product", Globals.GAMENAME + " - " + NorvitiaPlatform.platformType.ToString());
		form.AddField("Version", "1.2.9 - " + 42);
		form.AddField("DeviceModel", SystemInfo.deviceModel);
		form.AddField("DeviceType", SystemInfo.deviceType.ToString());
		form.AddField("LoadedLevelName", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		form.AddField("MaxTextureSize", SystemInfo.maxTextureSize);
		form.AddField("OperatingSystem", SystemInfo.operatingSystem);
		form.AddField("Platform", Application.platform.ToString());
		form.AddField("SystemMemorySize", SystemInfo.systemMemorySize);
		form.AddField("UnityVersion", Application.unityVersion);
		form.AddField("SystemLanguage", Application.systemLanguage.ToString());

		WWW www = new WWW( Globals.GetHttpsUrl( "https://errorlog.example/logerror.php"), form );
		yield return www;

		// result changes only when the request succeeds.
		if (www != null && string.IsNullOrEmpty(www.error))
			result = "Logged! " + www.text;
		www.Dispose();
	}
}
