// Stand-in for the community UI effects ModifiedShadow (a Shadow whose vertices a subclass modifies,
// base of the game's CircleOutline) and FastOutline8 (an outline drawn as eight shadow copies). Not
// the original scripts: written from the game's calls. Only the vertices change; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModifiedShadow : Shadow
{
    /// <summary>Hands the mesh's vertices to ModifyVertices and puts back what it leaves.</summary>
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;
        var verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);
        ModifyVertices(verts);
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }

    public virtual void ModifyVertices(List<UIVertex> verts) { }
}

public class FastOutline8 : ModifiedShadow
{
    /// <summary>Eight copies of the glyphs, moved by effectDistance to each side and corner, behind the original.</summary>
    public override void ModifyVertices(List<UIVertex> verts)
    {
        if (!IsActive()) return;
        int count = verts.Count;
        var distance = effectDistance;
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++)
                if (dx != 0 || dy != 0) ApplyShadow(verts, effectColor, verts.Count - count, verts.Count, distance.x * dx, distance.y * dy);
    }
}
