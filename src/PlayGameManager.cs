/*
 * Sets up Google Play Games sign-in and reports each attempt as a Google-typed SocialAuthResult.
 * Init activates the platform with a default configuration, and StartAuth runs one authentication.
 * ProcessStartAuth first runs the online check on G.Auth, then starts StartAuth and yields each
 * frame until its callback has fired.
 */
using UnityEngine;
using System.Collections;

public static class PlayGameManager
{
	public static void Init()
	{
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration
			.Builder()
				.Build();

		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		// recommended for debugging:
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		// Activate the Google Play Games platform
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	public static IEnumerator ProcessStartAuth(System.Action<SocialAuthResult> authResultCallback = null)
	{
		var reply = new NetReply();
		yield return G.Auth.StartCoroutine(G.Net.ProcessCheckOnline(reply));

		bool isProcessing = true;
		StartAuth(result =>
		{
			if (authResultCallback != null) authResultCallback(result);
			isProcessing = false;
		});

		while (isProcessing) yield return null;
	}

	/// <summary>
	/// Token of the most recent StartAuth; a new call flags the previous one as cancelled, so only
	/// the latest attempt can report success.
	/// </summary>
	static CancellationToken _lastCancellationToken;
	public static void StartAuth(System.Action<SocialAuthResult> authResultCallback = null)
	{
		if (_lastCancellationToken != null)
		{
			_lastCancellationToken.IsCancel = true;
		}

		var cancellationToken = new CancellationToken();
		_lastCancellationToken = cancellationToken;
		
		GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(success =>
		{
			var result = new SocialAuthResult();
			result.AuthType = AuthType.Google;
			result.IsSuccess = success;

			// A superseded attempt signs out, re-initializes and reports failure even when the
			// platform returned success.
			if (cancellationToken.IsCancel)
			{
				Init ();
				GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();
				result.IsSuccess = false;
				if (authResultCallback != null) authResultCallback(result);
				return;
			}

			if (success)
			{
				result.TokenString = string.Empty;
				result.UserId = GooglePlayGames.PlayGamesPlatform.Instance.GetUserId ();

				Debug.Log("Google Authenticate Success" );
				Debug.Log("Token: " + result.TokenString + ", Id: " + result.UserId);
			}
			else
			{
				Init ();
				GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();
				Debug.Log("Google Authenticate Failed" );
			}

			if (authResultCallback != null) authResultCallback(result);
		});
	}
}
