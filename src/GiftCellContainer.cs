/*
 * Holds at most one GiftCell child: assigning Element unparents and hides the previous cell, then
 * parents and shows the new one.
 */
using UnityEngine;

public class GiftCellContainer : MonoBehaviour
{
	private GiftCell element;
	public GiftCell Element
	{
		get
		{
			return element;
		}
		set
		{
			if (element == value)
				return;
			if (element != null)
			{
				element.gameObject.transform.SetParent(null);
				element.gameObject.SetActive(false);
			}
			element = value;
			if (element != null)
			{
				element.gameObject.transform.SetParent(this.transform);
				element.gameObject.SetActive(true);
			}
		}
	}
}
