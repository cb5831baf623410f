// Stand-in for Futile: display nodes (FNode, FContainer, FFacetElementNode, FSprite) and FShader, plain state only
using System.Collections.Generic;
using UnityEngine;

public class FNode
{
    public float x, y, rotation, scaleX = 1f, scaleY = 1f, alpha = 1f;
    public bool isVisible = true;
    public FContainer container { get; internal set; }

    public float scale { get => scaleX; set => scaleX = scaleY = value; }

    public void SetPosition(float x, float y) { this.x = x; this.y = y; }
    public void SetPosition(Vector2 p) => SetPosition(p.x, p.y);
    public Vector2 GetPosition() => new Vector2(x, y);

    public void RemoveFromContainer() => container?.RemoveChild(this);
    public void MoveToFront() => container?.AddChild(this);
    public void MoveToBack() => container?.AddChildAtIndex(this, 0);

    public void MoveBehindOtherNode(FNode other)
    {
        if (container != null && other.container == container && other != this)
        {
            container._childNodes.Remove(this);
            container._childNodes.Insert(container._childNodes.IndexOf(other), this);
        }
    }

    public void MoveInFrontOfOtherNode(FNode other)
    {
        if (container != null && other.container == container && other != this)
        {
            container._childNodes.Remove(this);
            container._childNodes.Insert(container._childNodes.IndexOf(other) + 1, this);
        }
    }
}

// Children are kept back to front: the last child is drawn on top.
public class FContainer : FNode
{
    internal readonly List<FNode> _childNodes = new List<FNode>();

    public void AddChild(FNode node) => AddChildAtIndex(node, _childNodes.Count);

    public void AddChildAtIndex(FNode node, int index)
    {
        if (node.container == this) { _childNodes.Remove(node); index = System.Math.Min(index, _childNodes.Count); }
        else node.RemoveFromContainer();
        _childNodes.Insert(index, node);
        node.container = this;
    }

    public void RemoveChild(FNode node)
    {
        if (node.container != this) return;
        _childNodes.Remove(node);
        node.container = null;
    }

    public void RemoveAllChildren()
    {
        foreach (var n in _childNodes) n.container = null;
        _childNodes.Clear();
    }

    public int GetChildCount() => _childNodes.Count;
    public FNode GetChildAt(int index) => _childNodes[index];
    public int GetChildIndex(FNode node) => _childNodes.IndexOf(node);
}

public class FShader
{
    public static readonly FShader defaultShader = new FShader("Basic");
    public readonly string name;
    public FShader(string name) { this.name = name; }
}

public class FFacetElementNode : FNode
{
    public FAtlasElement element;
    public FShader shader = FShader.defaultShader;
}

public class FSprite : FFacetElementNode
{
    public Color color = Color.white;
    public float anchorX = 0.5f, anchorY = 0.5f;

    protected FSprite() { }
    /// <summary>
    /// quadType is ignored in this stub, while in Futile it chooses quad or triangle facets for the
    /// sprite.
    /// </summary>
    public FSprite(string elementName, bool quadType = true) { element = Futile.atlasManager.GetElementWithName(elementName); }

    public float width { get => scaleX * element.sourcePixelSize.x; set => scaleX = value / element.sourcePixelSize.x; }
    public float height { get => scaleY * element.sourcePixelSize.y; set => scaleY = value / element.sourcePixelSize.y; }
}
