/*
 * Decides from local player data whether characters and episodes may be unlocked and, when they
 * may, asks the server to open them. The requests run as coroutines on one hidden MonoBehaviour
 * that persists across scenes. CheckCharUnlock tests a per-character rule and then either reports
 * at once or starts OpenChar, which reports after the reply. CheckEpisodeUnlock starts
 * SetOpenEpisode for the first locked episode whose level rule is met. The first successful open
 * of each kind is kept in PlayerPrefs, and a shared flag keeps episode requests one at a time.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public static class CheckUnlockManager
{
	/// <summary>
	/// Empty MonoBehaviour that exists only so this static class has something to call
	/// StartCoroutine on.
	/// </summary>
	private class tempCoroutine : MonoBehaviour { }
	private static tempCoroutine	__slave;
	/// <summary>
	/// SetOpenEpisode sets this before its first yield, so it is already true when StartCoroutine
	/// returns. Later checks in the same CheckEpisodeUnlock call, and later calls, start nothing
	/// until the pending request ends.
	/// </summary>
	private static bool				isCoroutineRunning = false;

	/// <summary>
	/// Reports through openCallback whether charID is, or has become, unlocked. It reports true at
	/// once if the character is already open, and false at once if a table is missing or the rule
	/// fails; otherwise it reports the server result later from OpenChar. A charID with no case
	/// below keeps isConditionMet true and goes straight to the request.
	/// </summary>
	public static void CheckCharUnlock( int charID, System.Action< int, bool > openCallback )
	{
		if ( ( Character.Table == null ) )
		{
			Debug.LogError( "CharTable is NULL" );
		}
		else if ( EpisodeData.Table == null )
		{
			Debug.LogError( "EpisodeTable is NULL" );
		}
		else
		{
			// 이미 오픈 되어있다면?
			if ( ( Character.Table[ charID ].GetCharLevel( ) != -1 ) )
			{
				// 성공으로 콜백
				if ( openCallback != null )
				{
					openCallback( charID, true );
				}
				return;
			}

			bool isConditionMet = true;

			switch ( charID )
			{
				case 2 :
					if ( G.PlayerDataInfo.Level < 5 )
					{
						isConditionMet = false;
					}
					break;

				case 3 :
					if ( G.PlayerDataInfo.Level < 10 )
					{
						isConditionMet = false;
					}
					break;

				case 4 :
					// Unlocks once any single best record exceeds 200000; an empty BestRecords
					// list fails.
					if ( !G.PlayerDataInfo.BestRecords.Any( i => i > 200000 ) )
					{
						isConditionMet = false;
					}
					break;

				// Needs episode entry 2 unlocked and every character listed by episode entry 1 at
				// level 1 or more; cases 8 and 11 repeat this pattern with the next entries.
				case 5 :
					// 노멀 에피소드를 오픈했고, 노멀 에피소드의 모든 캐릭터의 레벨이 1 이상인 경우엔
					// 이 조건을 success 로 판단하기
					if ( EpisodeData.Table[ 2 ].IsLocked									||
						 EpisodeData.Table[ 1 ].CharacterId
							.Any( charInnerID => Character.Table[ charInnerID ].GetCharLevel ( ) <= 0 ) )
					{
						isConditionMet = false;
					}
					break;

				case 6 :
					// Counts treasures whose UserLevel is not -1; fewer than 15 fails, and case 9
					// needs 25.
					if ( EpisodeData.Table[ 2 ].IsLocked						|| 
						 TreasureData							.Table							.Values 
							 .Count( x => x.UserLevel != -1 ) < 15 )
					{
						isConditionMet = false;
					}
					break;

				case 7 :
					if ( EpisodeData.Table[ 2 ].IsLocked || 
						G.PlayerDataInfo.Level < 30 )
					{
						isConditionMet = false;
					}
					break;

				case 8 :
					// 핫 에피소드를 오픈했고, 핫 에피소드의 모든 캐릭터의 레벨이 1 이상인 경우엔
					// 이 조건을 success 로 판단하기
					if ( EpisodeData.Table[ 3 ].IsLocked						||
						 EpisodeData.Table[ 2 ].CharacterId				.
							 Any( charInnerID => Character.Table[ charInnerID ].GetCharLevel ( ) <= 0 ) )
					{
						isConditionMet = false;
					}
					break;

				case 9 :
					if ( EpisodeData.Table[ 3 ].IsLocked || 
						 TreasureData.Table.Values.
							Count( x => x.UserLevel != -1 ) < 25 )
					{
						isConditionMet = false;
					}
					break;

				case 10 :
					// Needs at least 7 characters at level 10 or more; case 13 needs 10.
					if ( EpisodeData.Table[ 3 ].IsLocked || 
						 Character.Table.Values.Count( x => x.GetCharLevel( ) >= 10 ) < 7 )
					{
						isConditionMet = false;
					}
					break;

				case 11 :
					// 스케줄 에피소드를 오픈했고, 스케줄 에피소드의 모든 캐릭터의 레벨이 1 이상인 경우엔
					// 이 조건을 success 로 판단하기
					if ( EpisodeData.Table[ 4 ].IsLocked						||
						 EpisodeData.Table[ 3 ].CharacterId				.
							 Any( charInnerID => Character.Table[ charInnerID ].GetCharLevel ( ) <= 0 ) )
					{
						isConditionMet = false;
					}
					break;

				case 12 :
					if ( G.PlayerDataInfo.Level < 50 )
					{
						isConditionMet = false;
					}
					break;

				case 13 :
					if ( EpisodeData.Table[ 4 ].IsLocked || 
						 Character.Table.Values.Count( x => x.GetCharLevel( ) >= 10 ) < 10 )
					{
						isConditionMet = false;
					}
					break;
			}

			if ( isConditionMet )
			{
				// The callback is not called here; OpenChar calls it after the server reply.
				GetCoroutineSlave( ).StartCoroutine( OpenChar( charID, openCallback ) );
				return;
			}
		}

		// Reached only when a table is missing or the unlock rule failed.
		if ( openCallback != null )
		{
			openCallback( charID, false );
		}
	}
	private static System.Collections.IEnumerator OpenChar( int charID, System.Action< int, bool > callback )
	{
		var rep = new NetReply( );
		yield return G.Net.ProcessOpenCharacter( rep, charID );
		
		// Only the first character opened successfully is recorded; later successes leave the
		// stored ID alone until it is set back to -1.
		if ( rep.IsSuccess &&
			 CheckedOpenCharID == -1 )
		{
			CheckedOpenCharID = charID;
		}

		if ( callback != null )
		{
			callback( charID, rep.IsSuccess );
		}
	}

	public static int CheckedOpenCharID
	{
		get
		{
			// -1 is returned when the key was never saved, meaning nothing has been recorded yet.
			return PlayerPrefs.GetInt( "checkedopencharID", -1 );
		}
		set
		{
			PlayerPrefs.SetInt( "checkedopencharID", value );
		}
	}
	public static int CheckedOpenEpisodeID
	{
		get
		{
			return PlayerPrefs.GetInt( "checkedopenepisodeID", -1 );
		}
		set
		{
			PlayerPrefs.SetInt( "checkedopenepisodeID", value );
		}
	}

	public static void CheckEpisodeUnlock( )
	{
		if ( EpisodeData.Table == null ) { return; }

		// 노멀 에피소드
		if ( EpisodeData.Table[ 1 ].IsLocked &&
			 !isCoroutineRunning )
		{
			// Episode 1 passes false, so opening it never records CheckedOpenEpisodeID.
			GetCoroutineSlave( ).StartCoroutine( SetOpenEpisode( 1, false ) );
		}

		// 핫 에피소드
		if ( EpisodeData.Table[ 2 ].IsLocked		&&
			 G.PlayerDataInfo.Level >= 15							&&
			 !isCoroutineRunning )
		{
			GetCoroutineSlave( ).StartCoroutine( SetOpenEpisode( 2 ) );
		}

		// 스케줄 에피소드
		if ( EpisodeData.Table[ 3 ].IsLocked		&& 
			 G.PlayerDataInfo.Level >= 30							&& 
			 !isCoroutineRunning )
		{
			GetCoroutineSlave( ).StartCoroutine( SetOpenEpisode( 3 ) );
		}

		// S 에피소드
		if ( EpisodeData.Table[ 4 ].IsLocked		&& 
			 G.PlayerDataInfo.Level >= 50							&& 
			 !isCoroutineRunning )
		{
			GetCoroutineSlave( ).StartCoroutine( SetOpenEpisode( 4 ) );
		}
	}

	private static System.Collections.IEnumerator SetOpenEpisode( int epID, bool setOpenBoolVal = true )
	{
		isCoroutineRunning = true;

		if ( EpisodeData.Table[ epID ].IsLocked )
		{
			var rep = new NetReply( );
			rep.SetNoLoading( );
			yield return G.Net.ProcessOpenEpisode( rep, epID );

			if ( rep.IsSuccess							&&
				 setOpenBoolVal							&&
				 CheckedOpenEpisodeID == -1 )
			{
				CheckedOpenEpisodeID = epID;
			}
		}
		isCoroutineRunning = false;
	}

	// 슬레이브
	private static tempCoroutine GetCoroutineSlave( )
	{
		if ( __slave == null )
		{
			// Unity's null check is also true after the object was destroyed, so a destroyed
			// helper is recreated. DontDestroyOnLoad keeps running coroutines alive across scene
			// loads.
			__slave =	new GameObject( "__unlockMgrSlave" )
							.AddComponent< tempCoroutine >( );
			Object.DontDestroyOnLoad( __slave.gameObject );
		}
		return __slave;
	}
}
