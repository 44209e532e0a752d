/*
 * Sets the text of a single TextMeshPro label.
 */
using TMPro;
using UnityEngine;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgLabel : MonoBehaviour
    {
        [SerializeField] private TMP_Text _textLabel;
        public void Configure(string text)
        {
            _textLabel.text = text;
        }
    }
}
