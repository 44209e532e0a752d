/*
 * Offers a four-way video layout choice for the actor clips, sends the chosen index to Api3 and
 * then calls the caller's onChange callback.
 */
namespace VirtualStudio3.Ui3.Cg3 {
    using UnityEngine;
    using UnityEngine.Events;
    using VirtualStudio3.Actor3;
    using VirtualStudio3.Base3;

    public class CgGroup_ActorVideoLayout3 : MonoBehaviour {
        [SerializeField] CgButtonSelectionLabel3 _cgVideoLayout;

        public void Initialize (ActorParams3 param, UnityAction onChange) {
            // The index is cast from param.videoLayout, so the label order must match that enum.
            // The setter takes no actor index.
            _cgVideoLayout.Configure(new string[] {"One / Upper Body", "Two / Upper Body", "One / Full Body", "Two / Full Body"}, (int)param.videoLayout, delegate(int index) {
                Api3.Set_ActorClip_VideoLayout(index);
                onChange();
            });
        }
    }
}
