/*
 * Each frame reads the player's gacha ticket count from inventory, shows the ticket button only
 * when at least one ticket exists and the original button otherwise, and prints the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeGachaTicketController : MonoBehaviour {
    [SerializeField] Button orgGachaButton;
    [SerializeField] Button ticketButton;
    [SerializeField] Text tickCountText;
	
	void Update () {
        int count = NetExtension.GetInvenItemCount(Net_ST.I, (int)ItemSubType.GachaTicket);
        orgGachaButton.gameObject.SetActive(count <= 0);
        ticketButton.gameObject.SetActive(count > 0);
        tickCountText.text = count.ToString();
	}
}
