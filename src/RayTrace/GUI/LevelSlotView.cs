/*
 * Fills one level button in a menu and loads that level when activated. Init must run before Load,
 * since Load uses the stored level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RayTrace.GUI
{
    public class LevelSlotView : MonoBehaviour
    {
        public Text[] Texts;
        private LevelScene _data;

        public BoolEvent CurrentLevel = new BoolEvent();
        public BoolEvent LevelComplete = new BoolEvent();

        public void Init(LevelScene boxLevel, StaticLevelData.SearchData searchData)
        {
            _data = boxLevel;
            // LevelScene defines no equality, so this is true only when the loader holds this same
            // instance.
            CurrentLevel.Invoke(GameCore.Instance.LevelLoader.CurrentLevel == _data);
            LevelComplete.Invoke(searchData.Complete(_data));
            foreach (var text in Texts)
            {
                text.text = boxLevel.MenuIndex.ToString();
            }
        }

        public void Load()
        {
            GameCore.Instance.LevelLoader.Load(_data);
            // Switches the GUI to the ChooseLevels state right after the load request.
            GameCore.Instance.GuiManager.State = GuiManager.StateEnum.ChooseLevels;
        }
    }
}
