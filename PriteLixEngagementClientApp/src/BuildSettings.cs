/*
 * Selects the Google Cloud Messaging sender id by Configuration.Environment: Production reads the
 * production field, and every other environment falls back to the dev-and-test field.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Support.V4.App;
using Android.Util;

using Gcm;
using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.ClientApp
{
	public static class BuildSettings
	{
		public static void Initialize()
		{
			PlatformService.Initialize<PlatformSpecific>();
		}

		public static string GoogleCloudMessagingSenderId
		{
			get
			{
				switch (Configuration.Environment)
				{
					case Common.Environment.Production:
						return Configuration_Android.GoogleId_PRODUCTION_ENVIRONMENT;

					default:
						return Configuration_Android.GoogleId_DEV_AND_TEST_ENVIRONMENT;
				}
			}
		}
	}

	public static class Configuration_Android
	{
		/// <summary>
		/// These are public, non-readonly fields, so other code can replace either id before
		/// GoogleCloudMessagingSenderId reads it.
		/// </summary>
		public static string GoogleId_DEV_AND_TEST_ENVIRONMENT = "TODO";
		public static string GoogleId_PRODUCTION_ENVIRONMENT = "<GCM_PRODUCTION_SENDER_ID>";
	}
}
