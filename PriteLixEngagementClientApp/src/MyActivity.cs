/*
 * Base activity that adds the MyMenu options menu. Choosing the item with id menu opens
 * MyMenuActivity, and every selection is reported as handled.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;

namespace PriteLix.Engagement.ClientApp
{
	public class MyActivity : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater inflater = MenuInflater;
			inflater.Inflate (Resource.Menu.MyMenu, menu);
			return true;
		}

		public override bool OnMenuItemSelected (int featureId, IMenuItem item)
		{
			if (item.ItemId == Resource.Id.menu)
			{
				StartActivity (typeof(MyMenuActivity));
			}

			return true;
		}
	}
}
