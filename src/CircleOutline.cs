/*
 * Builds an outline out of rings of shadow offsets around the graphic. ModifyVertices passes each
 * offset to the base class's ApplyShadow, along with the next block of vertex indices. The
 * property setters clamp their values and mark the graphic's vertices dirty so the mesh is
 * rebuilt. The serialized fields edited directly are not clamped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CircleOutline : ModifiedShadow
{
    [SerializeField] private int m_circleCount = 2;
    [SerializeField] private int m_firstSample = 4;
    [SerializeField] private int m_sampleIncrement = 2;

    public int circleCount
    {
        get
        {
            return m_circleCount;
        }

        set
        {
            m_circleCount = Mathf.Max(value,1);
            if(graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public int firstSample
    {
        get
        {
            return m_firstSample;
        }

        set
        {
            m_firstSample = Mathf.Max(value,2);
            if(graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public int sampleIncrement
    {
        get
        {
            return m_sampleIncrement;
        }

        set
        {
            m_sampleIncrement = Mathf.Max(value,1);
            if(graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public override void ModifyVertices(List<UIVertex> verts)
    {
        if (!IsActive())
            return;

        // Ring i uses firstSample + sampleIncrement*(i-1) samples, so this is the sum of that
        // arithmetic series. With the defaults 2, 4, 2 it gives (8+2)*2/2 = 10 (4 + 6). Capacity
        // covers the original vertices plus one block per sample, so 4 vertices reserve 44.
        int sampleCount = (m_firstSample * 2 + m_sampleIncrement * (m_circleCount - 1)) * m_circleCount / 2;
        int capacity = verts.Count * (sampleCount + 1);

        if (verts.Capacity < capacity)
            verts.Capacity = capacity;

        int start = 0;
        int end = verts.Count;
        int sample = m_firstSample;

        // Rings are evenly spaced. Ring i has radius effectDistance*i/circleCount, so the
        // outermost ring reaches effectDistance itself.
        float ofsX = effectDistance.x / circleCount;
        float ofsY = effectDistance.y / circleCount;

        //輪郭線の数分処理する．
        for (int i = 1; i <= m_circleCount; ++i)
        {
            float radX = ofsX * i;
            float radY = ofsY * i;
            float angleDelta = 2 * Mathf.PI / sample;
            // Odd rings start half a step around, which staggers their samples against the even
            // rings. With 4 samples, angleDelta is π/2 and ring 1 starts at π/4.
            float angle = (i % 2) * angleDelta / 2;
            for (int j = 0; j < sample; ++j)
            {
                // end stays the original vertex count, so successive calls cover [0,end),
                // [end,2end) and so on, one block of that size per sample.
                int next = start + end;
                ApplyShadow(verts, effectColor, start, next, radX * Mathf.Cos(angle), radY * Mathf.Sin(angle));
                start = next;
                angle += angleDelta;
            }
            sample += m_sampleIncrement;
        }
    }
}
