/*
 * Serializable record of one plan's code, billing and trial intervals, localized price text and
 * value, currency code and discount percent.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TellaRel.PurchaseMenu
{
	[Serializable]
	public class SubscriptionPlanViewData
	{
		public string planCode;
		public string planIntervalUnit;
		public int planIntervalLength;
		public string trialIntervalUnit;
		public int trialIntervalLength;
		public string localizedPriceString;
		public float localizedPrice;
		public string isoCurrencyCode;
		public int discountPercent;
	}
}
