using System.Drawing;
using System.Windows.Forms;

namespace zaltaRel
  {
		/// <summary>Class that helps with mouse drag operations.  Keeps track of start and current locations.  Has some user defined parameters.</summary>
		public class ALMouseHelper {

			public bool Active = false;
			public Point StartLocation;
			public Point CurrentLocation;
			public decimal UserValue;
			public decimal UserValue2;
			public decimal UserValue3;
			public decimal UserValue4;
			public object UserObject;

            public ALMouseHelper() { }

            public int DeltaX { get { return (CurrentLocation.X - StartLocation.X); } }
            public int DeltaY { get { return (CurrentLocation.Y - StartLocation.Y); } }
			} // class ALMouseHelper
	} // namespace zaltaRel
