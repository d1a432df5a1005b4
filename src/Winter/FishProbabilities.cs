/*
 * Picks a random fish ID for each of three spawn sites, weighting each fish by that site's entry
 * in its SpawnWeights. Init builds, per site, the fish with a positive weight and their cumulative
 * probabilities. GenerateRandomFish then finds the first cumulative value at or above a uniform
 * random number. Init must run before any fish is generated.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using COW;

namespace Winter
{
    class FishProbabilities
    {
        private class FishGenData
        {
            public List<FishData> mFishDataList = new List<FishData>();
            public List<float> mAccumulatedProbabilityList = new List<float>();

            /// <summary>
            /// Normalizes the weights into a running total that ends at about 1. For weights 1 and
            /// 3 the sum is 4, so the list becomes 0.25 and 1.0. The probability list must already
            /// have one slot per fish, which Init adds.
            /// </summary>
            public void InitAccumulatedProbability(int weightIdx)
            {
                // 获取总和
                float weightSum = 0;
                foreach(var fishData in mFishDataList)
                {
                    weightSum += fishData.SpawnWeights[weightIdx];
                }

                // 初始化
                float accumulated = 0;
                for(int i=0; i<mFishDataList.Count; i++)
                {
                    accumulated += mFishDataList[i].SpawnWeights[weightIdx] / weightSum;
                    mAccumulatedProbabilityList[i] = accumulated;
                }
            }
            /// <summary>
            /// Inverse-CDF sampling: with the list 0.25 and 1.0, a roll of 0.6 first reaches 1.0
            /// and picks the second fish. If rounding leaves the last total just below the roll,
            /// the loop falls through and the last fish is used.
            /// </summary>
            public uint GenerateRandomFish()
            {
                float randomValue = UnityEngine.Random.Range(0f, 1f);
                int i = 0;
                for(; i < mFishDataList.Count; i++)
                {
                    if(mAccumulatedProbabilityList[i] >= randomValue)
                    {
                        break;
                    }
                }

                if(i == mFishDataList.Count)
                {
                    i = mFishDataList.Count - 1;
                }

                return mFishDataList[i].ID;
            }
        }

        private FishGenData[] mFishGenDataList;

        /// <summary>
        /// Slot i keeps only fish whose SpawnWeights[i] is positive, so zero-weight fish can never
        /// be picked at that site.
        /// </summary>
        public void Init()
        {
            List<FishData> fishDataList = ConfigDataManager.instance.GetDataList<FishData>();
            // 一共有三种鱼网站点
            mFishGenDataList = new FishGenData[3];
            for(int i=0; i<mFishGenDataList.Length; i++)
            {
                FishGenData fishGenData = new FishGenData();

                // 初始化不同类型的鱼列表
                foreach(var fishData in fishDataList)
                {
                    if(fishData.SpawnWeights[i] > 0)
                    {
                        fishGenData.mFishDataList.Add(fishData);
                        fishGenData.mAccumulatedProbabilityList.Add(0);
                    }
                }

                // 初始化累计概率
                fishGenData.InitAccumulatedProbability(i);

                // 把不同类型的FishGenData保存
                mFishGenDataList[i] = fishGenData;
            }
        }

        /// <summary>
        /// The fish type's integer value indexes the per-site generators directly.
        /// </summary>
        public uint GenerateRandomFish(message.EFishType fishType)
        {
            int weightIdx = (int)fishType;
            return mFishGenDataList[weightIdx].GenerateRandomFish();
        }
    }
}
