/*
 * Shows a gold amount: setting ViewGold stores it and, when a text is assigned, writes its
 * abbreviated form.
 */
using TMPro;
using UnityEngine;

public class GoldViewController : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI text;

	private float viewGold;

	public float ViewGold
	{
		get => viewGold;
		set
		{
			viewGold = value;

			if (text != null)
			{
				text.text = AbbrevationUtility.AbbreviateNumber(viewGold, true);
			}
		}
	}
}
