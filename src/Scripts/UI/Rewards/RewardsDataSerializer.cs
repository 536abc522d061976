/*
 * Persisted open date string and claim count, kept as a two-entry list inside RewardsDataWrapper
 * for JsonUtility, which cannot serialize a bare list.
 */
using System;
using System.Collections.Generic;
using GameManagment;
using UnityEngine;

namespace Scripts.UI.Rewards
{
    [Serializable]
    public class RewardsDataSrializer
    {
        public string OpenDateTime;
        public int TimesOpenedCount;

        /// <summary>
        /// A value that parses as a plain date is taken as a lone open date for the first entry,
        /// with the second set to DateTime.MinValue and count 0. Otherwise wrapped JSON is read,
        /// and fewer than two entries fall back to DefaultValues.
        /// </summary>
        public static List<RewardsDataSrializer> GetDataFromJson(string json)
        {
            if (DateTime.TryParse(json, out var dateData))
            {
                return new List<RewardsDataSrializer>()
                {
                    new RewardsDataSrializer
                    {
                        OpenDateTime = json,
                        TimesOpenedCount = 0
                    },
                    new RewardsDataSrializer
                    {
                        OpenDateTime = DateTime.MinValue.ToString(),
                        TimesOpenedCount = 0
                    }
                };
            }
            var data = JsonUtility.FromJson<RewardsDataWrapper>(json).Data;
            if (data.Count < 2)
            {
                data = DefaultValues();
            }

            return data;
        }

        /// <summary>
        /// The first entry opens now and the second at DateTime.MinValue, which lies in the past
        /// and so reads as already open.
        /// </summary>
        public static List<RewardsDataSrializer> DefaultValues()
        {
            return new List<RewardsDataSrializer>()
            {
                new RewardsDataSrializer
                {
                    OpenDateTime = DateTime.Now.ToString(),
                    TimesOpenedCount = 0
                },
                new RewardsDataSrializer
                {
                    OpenDateTime = DateTime.MinValue.ToString(),
                    TimesOpenedCount = 0
                }
            };        
        }
    }

    [Serializable]
    public class RewardsDataWrapper
    {
        public List<RewardsDataSrializer> Data;
        public RewardsDataWrapper(List<RewardsDataSrializer> data)
        {
            Data = data;
        }
    }
}
