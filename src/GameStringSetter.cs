using UnityEngine;
using UnityEngine.UI;

public class GameStringSetter : MonoBehaviour
{
	public GameStringEnum TargetStr;
	public Text TextObject;

    private GameStringEnum lastSetStringEnum;

	int _lastLanguageCode = -1;

	/// <summary>
	/// Forces the component on so Update keeps checking for language changes.
	/// </summary>
	void Awake( )
	{
		if ( !enabled )
		{
			enabled = true;
		}

		DoUpdateString( );
	}

	void Update ( )
	{
		// The text is only set again when the language or TargetStr has changed since the last
		// update.
		if ( _lastLanguageCode == ClientSettings.LanguageCodeInternal ) 
        {
			if ( lastSetStringEnum == TargetStr ) { return; }
		}
		else 
        {
			_lastLanguageCode = ClientSettings.LanguageCodeInternal;
		}
		if ( TextObject == null ) { return; }

		DoUpdateString( );
	}
	
	/// <summary>
	/// set string for target // 로컬라이징 중복 방지 로직 있음.
	/// </summary>
	public void DoUpdateString( )
	{
        // str_None and str_EnumTableMax are markers and are never looked up.
        if ( TextObject == null                   || 
             TargetStr == GameStringEnum.str_None ||
             TargetStr == GameStringEnum.str_EnumTableMax )
        {
            return;
        }

        lastSetStringEnum = TargetStr;
        TextObject.text = GameStringManager.GetString( TargetStr );
	}
}
