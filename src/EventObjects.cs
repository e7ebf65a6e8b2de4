/*
 * Event payload classes; only the character-change event carries data, an array of ids.
 */
using UnityEngine;

public class OnCharacterChanged
{
	public int[] Ids;
}

public class OnLanguageChanged
{
}

public class OnOfflineModeEnabled
{
}

public class OnFacebookInviteChanged
{
}
