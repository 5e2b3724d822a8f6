// Stand-in for TextMeshPro (TMPro): a text label that writes "objectname: text" to standard output
// when its text changes, in place of drawing it.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] private string shownText;

        public string text
        {
            get => shownText;
            set
            {
                if (shownText != value)
                {
                    shownText = value;
                    Debug.Log(name + ": " + value);
                }
            }
        }
    }
}
