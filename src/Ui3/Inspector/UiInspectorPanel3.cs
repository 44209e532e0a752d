/*
 * Shows or hides a panel's viewport and forwards open and close to the IInspectorPanel component
 * on the same GameObject, which fills in the controls. The viewport starts hidden.
 */
using UnityEngine;

namespace VirtualStudio3.Ui3.Inspector
{
	public class UiInspectorPanel3 : MonoBehaviour
	{
		[SerializeField] private GameObject _viewport;

		private void Awake()
		{
			_viewport.SetActive(false);
		}

		public void Open(InspectorArgs args)
		{
			_viewport.SetActive(true);
			// The viewport is activated before OnOpen, so the panel's controls are active while
			// they are being configured.
			GetComponent<IInspectorPanel>().OnOpen(args);
		}

		public void Close()
		{
			_viewport.SetActive(false);
			GetComponent<IInspectorPanel>().OnClose();
		}
	}
	
}
