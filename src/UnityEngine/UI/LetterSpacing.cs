/*
 * Widens or narrows the gaps between letters of a Text on the same object by moving each
 * character's vertices sideways when the UI mesh is rebuilt. The Spacing setter marks the
 * graphic's vertices dirty, so Unity calls ModifyMesh, which pulls the triangle stream, passes it
 * to ModifyVertices and writes it back. Offsets grow with both Spacing and font size, and each
 * line is shifted back by an amount set by its horizontal alignment so it stays anchored left,
 * centred or right.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {
        [SerializeField] private float _spacing;

        protected LetterSpacing()
        {
        }

        public float Spacing
        {
            get { return _spacing; }
            set
            {
                // Changes smaller than float.Epsilon are ignored to avoid needless mesh rebuilds.
                if (Math.Abs(_spacing - value) < float.Epsilon)
                    return;
                _spacing = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            ModifyVertices(verts);

            vh.AddUIVertexTriangleStream(verts);
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive()) return;

            var text = GetComponent<Text>();

            if (text == null) {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            string[] lines = text.text.Split('\n');

            // Spacing is in hundredths of the font size: Spacing 10 with font size 30 moves each
            // character 3 units further than the one before.
            float positionOffset = Spacing * text.fontSize / 100;
            float topPadding = 0;
            int c = 0;

            // Only the horizontal column of the alignment matters: 0 for left, 0.5 for centre, 1
            // for right.
            switch (text.alignment)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.LowerLeft:
                    topPadding = 0;

                    break;
                case TextAnchor.UpperCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                    topPadding = .5f;

                    break;
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    topPadding = 1;

                    break;
            }

            for (int l = 0; l < lines.Length; l++)
            {
                var line = lines[l];

                // Pulls the line back by that share of its total growth; a centred four-letter
                // line with offset 3 gets leftover 4.5, giving shifts of -4.5, -1.5, 1.5 and 4.5.
                float leftover = ((line.Length - 1) * positionOffset) * topPadding;

                for (int j = 0; j < line.Length; j++)
                {
                    // Each character takes six vertices in the triangle stream, two triangles per
                    // glyph quad.
                    var i0 = c * 6 + 0;
                    var i1 = c * 6 + 1;
                    var i2 = c * 6 + 2;
                    var i3 = c * 6 + 3;
                    var i4 = c * 6 + 4;
                    var i5 = c * 6 + 5;

                    // Stops once the stream holds fewer characters than the text, leaving the rest
                    // unshifted.
                    if (i5 > verts.Count - 1)
                        return;

                    var v0 = verts[i0];
                    var v1 = verts[i1];
                    var v2 = verts[i2];
                    var v3 = verts[i3];
                    var v4 = verts[i4];
                    var v5 = verts[i5];

                    var lineOffset = Vector3.right * (positionOffset * j - leftover);

                    v0.position += lineOffset;
                    v1.position += lineOffset;
                    v2.position += lineOffset;
                    v3.position += lineOffset;
                    v4.position += lineOffset;
                    v5.position += lineOffset;

                    // UIVertex is a struct, so the modified copies must be stored back into the
                    // list.
                    verts[i0] = v0;
                    verts[i1] = v1;
                    verts[i2] = v2;
                    verts[i3] = v3;
                    verts[i4] = v4;
                    verts[i5] = v5;

                    c++;
                }

                // Skips the six-vertex group this code counts for the newline that ended the line.
                c++;
            }
        }
    }
}
