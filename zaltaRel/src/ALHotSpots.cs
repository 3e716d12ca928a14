/*
 * Keeps a list of rectangular screen areas, each with a tag, a cursor and an attached object, and
 * answers mouse queries against them. Hit tests walk the list from the front and stop at the first
 * area containing the point. So earlier entries win where areas overlap, and BringToFront decides
 * which ones those are.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace zaltaRel
    {
		public class ALHotSpots {

			/// <summary>
			/// MyTags and MyHotSpots are parallel lists: index i in one pairs with index i in the
			/// other, so every add, remove and insert must change both.
			/// </summary>
			protected ArrayList MyTags = new ArrayList();
			protected ArrayList MyHotSpots = new ArrayList();

			public ALHotSpots()	{	}

			public void Clear() {
				MyHotSpots.Clear();
				MyTags.Clear();
				}

			public void AddHotSpot(string Tag, ALHotSpot HotSpot) {
				MyTags.Add(Tag);
				MyHotSpots.Add(HotSpot);
				}

			public ALHotSpot[] HotSpots { get { return ((ALHotSpot[])(MyHotSpots.ToArray(typeof(ALHotSpot)))); } }

			public void BringToFront(string Tag) {
				int i = MyTags.IndexOf(Tag);
				while (i >= 0) {
					string ItemTag = (string)MyTags[i];
					ALHotSpot ItemHotSpot = (ALHotSpot)MyHotSpots[i];
					MyTags.RemoveAt(i);
					MyHotSpots.RemoveAt(i);
					MyTags.Insert(0, ItemTag);
					MyHotSpots.Insert(0, ItemHotSpot);
					// Entries after i have not moved, so the search resumes at i + 1. For example,
					// tags [A,B,A] become [A,B,A] and then [A,A,B].
					if (i + 1 >= MyTags.Count)
						i = -1;
					else
						i = MyTags.IndexOf(Tag, i + 1);
					} // while
				}

			public bool IsHotSpot(Point MousePoint) {
				bool ReturnValue = false;
				foreach (ALHotSpot Item in MyHotSpots) {
					if (Item.HitTest(MousePoint)) {
						ReturnValue = true;
						break;
					}
  				}
				return ReturnValue;
				}

			public Cursor CursorAt(Point MousePoint) {
				// Arrow is returned when no area contains the point.
				Cursor ReturnValue = Cursors.Arrow;
				foreach (ALHotSpot Item in MyHotSpots) {
					if (Item.HitTest(MousePoint)) {
						ReturnValue = Item.HotSpotCursor;
						break;
                        }
					}
				return ReturnValue;
				} // Cursor CursorAt
		
			public ALHotSpot HotSpotAt(Point MousePoint) {
				ALHotSpot ReturnValue = null;
				foreach (ALHotSpot Item in MyHotSpots) {
					if (Item.HitTest(MousePoint)) {
						ReturnValue = Item;
						break;
					} // if it is a hotspot
				} // foreach
				return ReturnValue;
				} // ALHotSpot HotSpotAt

			} // class ALHotSpots

		public class ALHotSpot {

			public string Tag;
			public string HotSpotType;
			public object Object;
			public Rectangle HotSpotArea;
			public Cursor HotSpotCursor;
            public bool DrawRegion;

			public ALHotSpot(string NewTag, string NewType, object NewObject, Rectangle NewHotSpotArea, System.Windows.Forms.Cursor NewHotSpotCursor, bool NewDrawRegion) {
				Tag = NewTag;
				HotSpotType = NewType;
				Object = NewObject;
				HotSpotArea = NewHotSpotArea;
				HotSpotCursor = NewHotSpotCursor;
                DrawRegion = NewDrawRegion;
			} // public ALHotSpot

			/// <summary>
			/// Rectangle.Contains excludes the right and bottom edges. A 10-wide area at X=0 hits
			/// X=0 to 9 but not 10.
			/// </summary>
			public bool HitTest(Point MousePoint) {
				bool ReturnValue = false;
				if (HotSpotArea.Contains(MousePoint))
					ReturnValue = true;
				return ReturnValue;
				} // bool HitTest
			} // class ALHotSpot

		} // namespace zaltaRel
