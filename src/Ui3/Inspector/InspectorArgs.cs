/*
 * Carries the object a panel edits. Callers set only the field the opened panel needs, and the
 * others stay null.
 */
using VirtualStudio3.Composition3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Media3;

namespace VirtualStudio3.Ui3.Inspector
{
	public class InspectorArgs
	{
		public MediaPoolItem3 mediaPoolItem;
		public CompositionClip3 clip;
		public DveTransition3 transition;
	}
}
