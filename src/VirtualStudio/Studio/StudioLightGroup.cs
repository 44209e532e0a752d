/*
 * Reads and writes the lightParams of exactly three StudioLight3 components (indices 0, 1 and 2)
 * as a StudioLightGroupParams3 named after this game object. The lights array, and any params
 * passed in, need at least three entries, or the indexing throws.
 */
using VirtualStudio3.Studio3;
using UnityEngine;

namespace VirtualStudio.Studio
{
    public class StudioLightGroup : MonoBehaviour
    {
        [SerializeField]
        private StudioLight3[] _studioLights;

        public StudioLightGroupParams3 GetParams()
        {
            StudioLightGroupParams3 lightGroupParams = new StudioLightGroupParams3();

            lightGroupParams.name = gameObject.name;
            lightGroupParams.lightParams = new StudioLightParams3[]
            {
                _studioLights[0].lightParams,
                _studioLights[1].lightParams,
                _studioLights[2].lightParams
            };

            return lightGroupParams;
        }

        public void SetParams(StudioLightGroupParams3 _params)
        {
            // Entries beyond the third in _params.lightParams are ignored.
            _studioLights[0].lightParams = _params.lightParams[0];
            _studioLights[1].lightParams = _params.lightParams[1];
            _studioLights[2].lightParams = _params.lightParams[2];
        }
    }
}
