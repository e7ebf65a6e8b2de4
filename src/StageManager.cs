using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 스테이지 관리자
/// 인게임에 사용할 스테이지 데이터를 관리한다.
/// </summary>
public class StageManager
{
 
}
