/*
 * Keeps a Size x Size grid holding a texture layer and a colour for each cell, plus up to four
 * layer textures. Init must run first; until then every cell check fails and the painting calls do
 * nothing. DrawBrush and ClearBrush mark the grid dirty, and UpdateMask turns the pending changes
 * into a single MaskVersion increment that consumers can compare.
 */
using UnityEngine;

/// <summary>
/// 地形笔刷层：每格记着用哪一层贴图、什么颜色（最多四张贴图）
/// </summary>
public class TerrainBurshHelper : MonoBehaviour
{
    public int Size { get; private set; }
    public Texture2D[] Textures = new Texture2D[4];
    public int MaskVersion { get; private set; }

    private int[] m_Layers;
    private Color[] m_Colors;
    private bool m_bDirty;

    public void Init(int size)
    {
        Size = size;
        m_Layers = new int[size * size];
        m_Colors = new Color[size * size];
        for (int i = 0; i < m_Layers.Length; i++)
        {
            // -1 marks an unpainted cell; GetLayer also returns -1 for cells out of range.
            m_Layers[i] = -1;
        }
    }

    public void SetTexture(int index, Texture2D tex)
    {
        if (index >= 0 && index < Textures.Length)
        {
            Textures[index] = tex;
        }
    }

    private bool Vaild(int i, int j)
    {
        return m_Layers != null && i >= 0 && j >= 0 && i < Size && j < Size;
    }

    public void DrawBrush(int i, int j, int layer, Color color, bool noredraw = false, bool haschild = false, int brushindex = -1, bool justcolor = false)
    {
        if (!Vaild(i, j))
        {
            return;
        }
        // Row-major index: with Size 4, cell (1, 2) is 1 + 2*4 = 9.
        int k = i + j * Size;
        // With noredraw, an already painted cell keeps both its layer and its colour. With
        // justcolor, only the colour changes and the layer is kept.
        if (noredraw && m_Layers[k] >= 0)
        {
            return;
        }
        if (!justcolor)
        {
            m_Layers[k] = layer;
        }
        m_Colors[k] = color;
        m_bDirty = true;
    }

    public void ClearBrush(int i, int j)
    {
        if (!Vaild(i, j))
        {
            return;
        }
        // Clearing resets only the layer; the stored colour stays in the array.
        m_Layers[i + j * Size] = -1;
        m_bDirty = true;
    }

    public int GetLayer(int i, int j)
    {
        return Vaild(i, j) ? m_Layers[i + j * Size] : -1;
    }

    public void UpdateMask()
    {
        // Any number of edits since the last call raise MaskVersion by exactly one.
        if (m_bDirty)
        {
            MaskVersion++;
            m_bDirty = false;
        }
    }
}
