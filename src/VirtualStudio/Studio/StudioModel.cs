/*
 * StudioModelParams holds the studio state: the light group presets, the selected preset index,
 * the counter index and the counter materials index. At Start, StudioModel copies each preset
 * light group's params into lightGroupParams, then applies preset 0 and shows counter 0. Choosing
 * a preset copies its stored params onto the live _lightGroup. Choosing a counter activates only
 * that counter and reapplies the selected material group. StudioSystem calls these methods for
 * preset changes and fades.
 */
using UnityEngine;
using VirtualStudio3.Studio3;

namespace VirtualStudio.Studio
{
    [System.Serializable]
    public class StudioModelParams
    {
        public StudioLightGroupParams3[] lightGroupParams;
        public int lightGroupIndex;
        public int counterIndex;
        public int counterMaterialsIndex;
    }

    public class StudioModel : MonoBehaviour
    {
        [SerializeField]
        private StudioLightGroup _lightGroup;

        [SerializeField]
        private StudioLightGroup[] _presetLightGroups;

        [SerializeField]
        private StudioCounter3[] _presetCounters;

        [SerializeField]
        private StudioMaterialGroup[] _presetMaterials;

        /// <summary>
        /// Reads the stored preset at lightGroupIndex, not the live lights, so during a fade
        /// applied with SetLightParams it still returns the last committed preset.
        /// </summary>
        public StudioLightGroupParams3 currentLightParams => studioModelParams.lightGroupParams[studioModelParams.lightGroupIndex];
        public StudioModelParams studioModelParams;

        private void Start()
        {
            // This must run first, because it creates studioModelParams and the two calls after it
            // index into it.
            ReadLightPresetsFromModel();
            SetLightPresetIndex(0);
            SetCounterModelIndex(0);
        }

        private void ReadLightPresetsFromModel()
        {
            // Replaces any studioModelParams set in the inspector, so the counter and material
            // indices restart at 0.
            studioModelParams = new StudioModelParams();
            studioModelParams.lightGroupParams = new StudioLightGroupParams3[_presetLightGroups.Length];
            for(int i=0; i<_presetLightGroups.Length; i++)
            {
                studioModelParams.lightGroupParams[i] = _presetLightGroups[i].GetParams();
            }
        }

        public void SetLightPresetIndex(int index)
        {
            studioModelParams.lightGroupIndex = index;
            _lightGroup.SetParams(studioModelParams.lightGroupParams[index]);
        }

        public int currentLightGroupIndex => studioModelParams.lightGroupIndex;

        public StudioLightGroupParams3 GetLightParams(int index)
        {
            return studioModelParams.lightGroupParams[index];
        }

        /// <summary>
        /// Changes the live lights without touching lightGroupIndex.
        /// </summary>
        public void SetLightParams(StudioLightGroupParams3 lerpParams)
        {
            _lightGroup.SetParams(lerpParams);
        }

        public void SetCounterModelIndex(int index)
        {
            // For index 1 of 3 counters, only counter 1 stays active.
            for(int i=0; i < _presetCounters.Length; i++)
            {
                _presetCounters[i].SetActive(i == index);
            }
            studioModelParams.counterIndex = index;
            // Reapplies the current material choice so the newly shown counter uses the same
            // materials.
            SetCounterMaterialsIndex(studioModelParams.counterMaterialsIndex);
        }

        public void SetCounterMaterialsIndex(int index)
        {
            studioModelParams.counterMaterialsIndex = index;
            // Both counterMaterialsIndex and counterIndex must be valid indices into their preset
            // arrays.
            StudioMaterialGroup materialsGroup = _presetMaterials[studioModelParams.counterMaterialsIndex];
            _presetCounters[studioModelParams.counterIndex].SetMaterials(
                materialsGroup.counterTop,
                materialsGroup.counterBody,
                materialsGroup.counterFoot
            );
        }
    }
}
