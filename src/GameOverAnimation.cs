/*
 * Loads the character's game-over face sprite, activates the Animator's object, then yields on the
 * wait for its gameover clip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameOverAnimation : MonoBehaviour
{
    public Animator Animator;

    public Image CharacterFace;

    public IEnumerator Play(int characterId)
    {
        // 오버헤드가 그리 크지 않아서 그대로 개별로드한다.
        CharacterFace.sprite = AssetBundleManager.LoadCharacterImage<Sprite>(characterId, "gameover");

        Animator.gameObject.SetActive(true);

        yield return new WaitForAnimationPlay(Animator, "gameover");
    }
}
