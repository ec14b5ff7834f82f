using System;
using Newtonsoft.Json;
using UnityEngine;

namespace TellaRel.StudentPass
{
    public class StudentPassException : Exception
    {
        public string TitleLocalizationKey;
        public string MessageLocalizationKey;
        public int ErrorCode;
        public StudentPassException(string localizationKey, int errorCode, Exception innerException) : base(innerException.Message, innerException)
        {
            TitleLocalizationKey = $"{localizationKey}_title";
            MessageLocalizationKey = $"{localizationKey}_message";
            ErrorCode = errorCode;
        }
    }

    [Serializable]
    public class FeatureCoupon
    {
        public string type;
        public string id;
        public string name;
        public string description;
        public int maxRedemption;
        public int usedRedemptions;
        public int remainingRedemptions;
        public string redemptionUnit;
        public string featureCouponUsageId;
        public int redemptionLength;
        public FeatureCouponItemGroup[] itemGroups;
        public FeatureCouponOwner owner;
        public long startTime;
        public long resetTime;
        public bool trial;
    }

    [Serializable]
    public class FeatureCouponOwner
    {
        public string type;
        public string id;
    }

    [Serializable]
    public class FeatureCouponItemGroup
    {
        public string id;
        public string name;
        public string[] names;
        public FeatureCouponItem[] items;
    }

    [Serializable]
    public class FeatureCouponItem
    {
        public string id;
        public string title;
        public string[] titles;
        public string subtitle;
        public string[] subtitles;
        public string description;
        public string[] descriptions;
        public FeatureCouponLogo logo;
        public bool highlighted;
        public FeatureCouponFeature[] features;
        public FeatureCouponAppAssociation associatedApp;
        public string logoId;
    }

    [Serializable]
    public class FeatureCouponFeature
    {
        public string name;
        public string quantifier;
        public int weight;
        public string description;
        public bool studentPrivacy;
    }

    [Serializable]
    public class FeatureCouponAppAssociation
    {
        public string deepLink;
        public string appStoreId;
        public string playStoreLink;
    }

    [Serializable]
    public class FeatureCouponLogo
    {
        public string id;
        public string altText;
        public string contentType;
        public FeatureCouponLogoCrop crop;
        public string origin;
        public string resources;
        public string externalRef;
        public FeatureCouponLogoCrops crops;
        public float width;
        public float height;
        public FeatureCouponLogoEffect[] effects;
        public string type;
        public string bitmojiAvatarId;
        public string emoteId;
        public float zIndex;
    }

    [Serializable]
    public class FeatureCouponLogoEffect
    {
        public string type;

        [JsonIgnore]
        public object[] @params;
    }

    [Serializable]
    public class FeatureCouponLogoCrops
    {
        public FeatureCouponLogoCrop defaultCrop;
        public FeatureCouponLogoCrop campaignCrop;
        public FeatureCouponLogoCrop discoverCrop;
    }

    [Serializable]
    public class FeatureCouponLogoCrop
    {
        public Vector2 origin;
        public Vector2 target;
        public bool circular;
    }

    [Serializable]
    public class FeatureCouponToken
    {
        public string featureCouponUsageId;
        public FeatureCouponOwner owner;
        public string[] highlightedFeatureCouponItemIds;
        public string token;
        public string type;
        public long created;
        public long expires;
    }
}
