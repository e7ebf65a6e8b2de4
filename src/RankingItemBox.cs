/*
 * Fills one ranking row: sets a medal from a rank code, writes the name and points, and starts a
 * coroutine that downloads the profile picture so the text shows before the image arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RankingItemBox : MonoBehaviour {

	[SerializeField] Sprite rankMedal_World;
	[SerializeField] Sprite rankMedal_My;	
	[SerializeField] Sprite[] rankMedal;
	
	[SerializeField] Image medalImage;


	[SerializeField] Image profileImage;


	[SerializeField] Text rankName;
	[SerializeField] Text point;


	//   사진  가져오기 
	//   이름 
	//   포인트 
	//   첫번째 칸  에 할당 

	//  -2 모든것  -1  내부랭킹

	public void InitItem(int rankInfo , string profileImageUri, string _name, int _point) {

		// Codes -2 and -1 pick the world and own-ranking medals, 0 hides the medal, and 1 to 4
		// index rankMedal from zero; any other code keeps the current sprite.
		switch (rankInfo) {
		case -2:
			medalImage.sprite = rankMedal_World;
			break;
		case -1:
			medalImage.sprite = rankMedal_My;
			break;
		case 0:
			medalImage.gameObject.SetActive (false);
			break;
		case 1:
		case 2:
		case 3:
		case 4:// 정상 랭킹 
			medalImage.sprite = rankMedal [rankInfo - 1];
			break;
		}

		medalImage.SetNativeSize ();


		StartCoroutine (LoadingPicture(profileImageUri));
		rankName.text = _name;
		point.text = _point.ToString();
	}



	IEnumerator LoadingPicture(string imgURI)
	{

		if (string.IsNullOrEmpty (imgURI)) {
			yield break;
		}

		Debug.Log ("downloading... :: " + imgURI);

		WWW downloader = new WWW (imgURI);
		yield return downloader;
		
		// On a download error the previous profile sprite stays in place and only an error is
		// logged.
		Texture2D tex = (downloader.error == null) ? downloader.texture : null;
		if (tex == null)
		{
			Debug.LogError (gameObject.name + " : LoadingPicture WWW ERROR :: " + downloader.error);
		}
		else {
			profileImage.sprite = Sprite.Create (tex, new Rect (0, 0,  tex.width, tex.height) , new Vector2(0.5f,0.5f));
		}
	}
}
