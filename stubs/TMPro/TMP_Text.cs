// Stand-in for TextMesh Pro (TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_TextUtilities,
// TextAlignmentOptions): text components that hold their text and settings; SetText fills its
// numeric placeholders. Nothing is laid out or drawn.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Top,
        Center,
        Midline,
        MidlineLeft
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex Placeholder = new Regex(@"\{(\d)\}");

        [SerializeField]
        private string m_text = string.Empty;
        [SerializeField]
        private float m_fontSize = 36f;
        [SerializeField]
        private bool m_enableAutoSizing;
        [SerializeField]
        private int m_maxVisibleCharacters = 99999;
        [SerializeField]
        private TextAlignmentOptions m_textAlignment = TextAlignmentOptions.Top;
        [SerializeField]
        private float m_lineSpacing;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public bool enableAutoSizing
        {
            get { return m_enableAutoSizing; }
            set { m_enableAutoSizing = value; }
        }

        public int maxVisibleCharacters
        {
            get { return m_maxVisibleCharacters; }
            set { m_maxVisibleCharacters = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }

        public float lineSpacing
        {
            get { return m_lineSpacing; }
            set { m_lineSpacing = value; }
        }

        public void SetText(string text, float arg0)
        {
            SetText(text, arg0, 0f);
        }

        // {n} takes argument n as a whole number.
        public void SetText(string text, float arg0, float arg1)
        {
            float[] args = { arg0, arg1 };
            this.text = Placeholder.Replace(text ?? string.Empty, delegate(Match match)
            {
                int index = match.Groups[1].Value[0] - '0';
                if (index >= args.Length)
                {
                    return match.Value;
                }
                return Math.Round(args[index], MidpointRounding.AwayFromZero).ToString("F0", CultureInfo.InvariantCulture);
            });
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // The 3D text draws through a mesh renderer on its object, as the library requires.
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        // No text is laid out, so no link lies under any point.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
