using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grid layout that allows buttons to be sized within set screen sizes
/// </summary>
public class ScalingGridLayout : MonoBehaviour {
	
	/// <summary>
	/// white space (percent)
	/// </summary>
	public float Spacing = 0.025f;
	
	/// <summary>
	/// transform of this canvas
	/// </summary>
	public Transform Canvas;
	
	/// <summary>
	/// All of the items in this grid
	/// </summary>
	public List<GameObject> Items;
	
	/// <summary>
	/// Where should the objects be aligned to
	/// </summary>
	public Alignment Align;
	
	/// <summary>
	/// The bottom corner of the canvas
	/// </summary>
	public Vector2 MinAnchors;
	
	/// <summary>
	/// The top corner of the canvas
	/// </summary>
	public Vector2 MaxAnchors;
	
	/// <summary>
	/// align items when this object gets initiated
	/// </summary>
	void Start() {
		AlignItems ();
	}
	
	/// <summary>
	/// Adds the item with a screen fitting size
	/// </summary>
	public void AddItem(GameObject item) {
        item.transform.parent = Canvas;
		Items.Add (item);
		AlignItems ();
	}
	
	/// <summary>
	/// Adds the items with a screen fitting size
	/// </summary>
	public void AddItems(GameObject[] items) {
		foreach (GameObject item in items) {
			item.transform.parent = Canvas;
			Items.Add (item);
		}
		AlignItems ();
	}
	
	/// <summary>
	/// Aligns the items by calling SortInLine
	/// </summary>
	void AlignItems() {
		if (Items.Count < 5) {
			SortInLine (Items, MinAnchors, MaxAnchors);
		} else if (Items.Count < 11) {
			// Five to ten items split into two rows, the top row taking the rounded half: 7 gives
			// 4 above, 3 below. Eleven or more items are not repositioned.
			int halfCount = Mathf.RoundToInt(Items.Count/2f);
            
            SortInLine(Items.GetRange(0, halfCount), new Vector2(MinAnchors.x, (MaxAnchors.y - MinAnchors.y)/2f + MinAnchors.y), MaxAnchors);

            SortInLine (Items.GetRange(halfCount, Items.Count - halfCount), MinAnchors, new Vector2(MaxAnchors.x, MaxAnchors.y - (MaxAnchors.y - MinAnchors.y)/2f));
			
		}
	}

	public void Clear() {
		foreach (GameObject o in Items) {
			Destroy(o);
		}
		Items.Clear ();
	}
	
	/// <summary>
	/// Place objects on one row
	/// </summary>
	void SortInLine(List<GameObject> items, Vector2 minLaneAnchors, Vector2 maxLaneAnchors) {
		float vSpacing = Spacing;
		// Scales the fraction by width/height so the vertical gap has the same pixel size as the
		// horizontal one.
		float hSpacing = (Screen.width * Spacing /Screen.height);
		
		float width = (maxLaneAnchors.x - minLaneAnchors.x - (vSpacing * (items.Count + 1))) / items.Count; // width of button
		
		float height = maxLaneAnchors.y - minLaneAnchors.y - (2 * hSpacing);
		
		// Make each button square in pixels by shrinking whichever side is longer: on 1920x1080,
		// width 0.2 (384px) and height 0.4 (432px) gives height 384/1080, about 0.356.
		if ((width * Screen.width) > (height * Screen.height)) {
			width = (height * Screen.height)/Screen.width;
		} else {
			height = (width * Screen.width)/Screen.height;
		}
		
		// Centers the row horizontally within its lane.
		float hOffset = (maxLaneAnchors.x - minLaneAnchors.x - (width * items.Count) - (vSpacing * (items.Count - 1))) / 2f;
		
		for (int i = 0; i < items.Count; i++) {
			RectTransform rt = items[i].GetComponent<RectTransform>();
			
			rt.anchorMin = new Vector2(minLaneAnchors.x + hOffset + (i * (width + vSpacing)), (maxLaneAnchors.y - minLaneAnchors.y - height)/2 + minLaneAnchors.y);
			
			rt.anchorMax = new Vector2(minLaneAnchors.x + hOffset + (i * (width + vSpacing)) + width, maxLaneAnchors.y - (maxLaneAnchors.y - minLaneAnchors.y - height)/2);
			
			// Zero offsets make the rect match its anchors exactly.
			rt.offsetMin = new Vector2(0, 0);
			rt.offsetMax = new Vector2(0, 0);
			
			rt.localScale = new Vector3(1,1,1);
		}
	}
}
