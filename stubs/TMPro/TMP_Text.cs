// Stand-in for TextMesh Pro (TMPro): TMP_Text and TextMeshPro, text components that hold the text, colour and size the game sets.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected Color m_fontColor = Color.white;
        [SerializeField] protected float m_fontSize = 36f;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public Color color
        {
            get { return m_fontColor; }
            set { m_fontColor = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
