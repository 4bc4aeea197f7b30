#pragma warning disable 1591

namespace Waldbrand.Droid {
	public partial class Resource {

		public partial class Drawable {

			// aapt:resource id 0x7f020000
			public const int bell = 2130837504;

			private Drawable() {
			}
		}

		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
