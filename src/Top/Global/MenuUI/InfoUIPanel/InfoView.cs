/*
 * Fills a content list each time the view opens and empties it when the view closes. Open reads
 * every radio station from the database and adds a title row per station, each followed by one row
 * per audio clip. It then adds the custom rows set in the inspector. Every row comes from the pool
 * and is recorded in allInfoItems, which Close returns to the pool and clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.Sound.Radio;

namespace Brarorix.Top.Global.MenuUI.InfoUIPanel
{
    [Singleton]
	public class InfoView : BaseView, IInfoView
    {
        [SerializeField]
        private Transform contentTransform;

        [SerializeField]
        private InfoItem titleInfoPrefab;
        [SerializeField]
        private InfoItem clipInfoPrefab;

        /// <summary>
        /// Extra rows added after the radio rows; IsTitle picks the title prefab instead of the
        /// clip prefab.
        /// </summary>
        [SerializeField]
        private CustomInfo[] customInfos;

        [Inject] 
        private IDatabaseManager databaseManager;
        [Inject]
        private IPoolManager poolManager;

        /// <summary>
        /// Every row taken from the pool while open, so DeInit can return them all.
        /// </summary>
        private readonly List<InfoItem> allInfoItems = new List<InfoItem>();

        private List<RadioStationInfo> radioStations = new List<RadioStationInfo>();
        
        [Serializable]
        private struct CustomInfo
        {
            public Sprite Icon;
            public string Text;
            public bool IsTitle;
        }

        public override void Open()
        {
            base.Open();
            Init();
        }

        public override void Close()
        {
            base.Close();
            DeInit();
        }

        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        private void Init()
        {
            MakeRadioList();
            InitCustomInfos();
        }

        private void MakeRadioList()
        {
            radioStations = databaseManager.GetAllInfoByType<RadioStationInfo>();
            // One list is reused for every station and passed to FillAudioList by reference; each
            // clip it holds after that call gets a row.
            List<AudioClip> clips = new List<AudioClip>();
            for (int i = 0; i < radioStations.Count; i++) {

                // Stations named "Turn off" get no rows.
                if (radioStations[i].GetName() == "Turn off"){
                    continue;
                }
                
                InfoItem titleInfoItem = poolManager.GetFromPool(titleInfoPrefab);
                // SetParent keeps the world transform by default, which changes local scale and
                // position; the resets put the row at the parent's origin with unit scale.
                titleInfoItem.transform.SetParent(contentTransform);
                titleInfoItem.transform.localScale = Vector3.one;
                titleInfoItem.transform.localPosition = Vector3.zero;
                titleInfoItem.Init(radioStations[i].GetLogoSprite(), radioStations[i].GetName());
                allInfoItems.Add(titleInfoItem);

                radioStations[i].FillAudioList(ref clips);          
                for (int j = 0; j < clips.Count; j++) {

                    var clip = clips[j];

                    InfoItem clipInfoItem = poolManager.GetFromPool(clipInfoPrefab);
                    clipInfoItem.transform.SetParent(contentTransform);
                    clipInfoItem.transform.localScale = Vector3.one;
                    clipInfoItem.transform.localPosition = Vector3.zero;
                    // Clip rows get no icon, so InfoItem hides the image, and show the clip's
                    // asset name.
                    clipInfoItem.Init(null, clip.name);
                    allInfoItems.Add(clipInfoItem);
                }
            }
        }

        private void InitCustomInfos()
        {
            for (int i = 0; i < customInfos.Length; i++)
            {
                var customInfo = customInfos[i];
                var prefab = customInfo.IsTitle ? titleInfoPrefab : clipInfoPrefab;
                var infoItem = poolManager.GetFromPool(prefab);
                infoItem.transform.SetParent(contentTransform);
                infoItem.transform.localScale = Vector3.one;
                infoItem.transform.localPosition = Vector3.zero;
                infoItem.Init(customInfo.Icon, customInfo.Text);
                allInfoItems.Add(infoItem);
            }
        }

        private void DeInit()
        {
            for (int i = 0; i < allInfoItems.Count; i++)
            {
                poolManager.ReturnToPool(allInfoItems[i]);
            }
            // Clearing after the return keeps a later Close from returning the same rows twice.
            allInfoItems.Clear();
        }
    }
}
