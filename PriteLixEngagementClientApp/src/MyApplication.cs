using System;

using Android.App;
using Android.Runtime;
using PriteLix.Engagement.Common;
using Xamarin;

namespace PriteLix.Engagement.ClientApp
{
	[Application]
	public class MyApplication : Application
	{
		/// <summary>
		/// The launch pad hierarchy from the last site map download, shared by the activities.
		/// </summary>
		public LaunchpadHierarchy Hierarchy { get; set; }

		public MyApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			BuildSettings.Initialize();
			Insights.Initialize(ConfigurationService.InsightsId, this);
		}
	}
}
