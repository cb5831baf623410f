namespace ShroudedAssembly.Creatures;

/// <summary>
/// Remembers the food items its creature has seen and picks the one most worth going for. Each
/// update it looks over the room for rock fruit in sight and tells the AI what it spotted.
/// </summary>
public sealed class FoodItemTracker : AIModule
{
    private readonly int _maxRememberedItems;
    private readonly float _persistanceBias;
    private readonly float _sureToGetItemDistance;
    private readonly float _sureToLoseItemDistance;
    private readonly List<FoodItemRepresentation> _items = new();
    private FoodItemRepresentation? _currentTarget;

    public FoodItemTracker(ArtificialIntelligence AI, int maxRememberedItems, float persistanceBias, float sureToGetItemDistance, float sureToLoseItemDistance) : base(AI)
    {
        _maxRememberedItems = maxRememberedItems;
        _persistanceBias = persistanceBias;
        _sureToGetItemDistance = sureToGetItemDistance;
        _sureToLoseItemDistance = sureToLoseItemDistance;
    }

    /// <summary>
    /// The remembered item with the best attraction: seen items count double and nearer ones
    /// more, and the current target is favoured by the persistence bias.
    /// </summary>
    public FoodItemRepresentation? MostAttractiveItem
    {
        get
        {
            FoodItemRepresentation? best = null;
            float bestScore = 0f;
            foreach (FoodItemRepresentation item in _items)
            {
                float score = (item.VisualContact ? 1f : 0.5f) / (1f + Distance(item));
                if (item == _currentTarget)
                {
                    score *= _persistanceBias;
                }
                if (score > bestScore)
                {
                    best = item;
                    bestScore = score;
                }
            }
            _currentTarget = best;
            return best;
        }
    }

    /// <summary>
    /// Full drive within the sure-to-get distance, none past the sure-to-lose distance (in tiles).
    /// </summary>
    public override float Utility()
        => MostAttractiveItem is { } item ? Mathf.InverseLerp(_sureToLoseItemDistance, _sureToGetItemDistance, Distance(item)) : 0f;

    /// <summary>
    /// Adds an item that is not yet remembered; past the limit the least attractive one is
    /// forgotten.
    /// </summary>
    public void AddItem(FoodItemRepresentation item)
    {
        if (item.RepresentedItem is null || RepresentationFor(item.RepresentedItem) is not null)
        {
            return;
        }
        _items.Add(item);
        if (_items.Count > _maxRememberedItems)
        {
            FoodItemRepresentation worst = _items[0];
            foreach (FoodItemRepresentation other in _items)
            {
                if (Distance(other) > Distance(worst))
                {
                    worst = other;
                }
            }
            _items.Remove(worst);
        }
    }

    public void ForgetItem(AbstractPhysicalObject item)
    {
        if (RepresentationFor(item) is { } rep)
        {
            _items.Remove(rep);
            if (_currentTarget == rep)
            {
                _currentTarget = null;
            }
        }
    }

    public override void Update()
    {
        // Items that are gone, or held by someone, are no longer food to look for.
        for (int i = _items.Count - 1; i >= 0; i--)
        {
            AbstractPhysicalObject item = _items[i].RepresentedItem;
            if (item.slatedForDeletion || item.realizedObject is { slatedForDeletetion: true } || item.realizedObject?.grabbedBy.Count > 0)
            {
                ForgetItem(item);
            }
        }
        foreach (FoodItemRepresentation item in _items)
        {
            item.Update();
        }

        if (AI.creature.realizedCreature?.room is not Room room)
        {
            return;
        }
        foreach (List<PhysicalObject> layer in room.physicalObjects)
        {
            foreach (PhysicalObject obj in layer)
            {
                if (obj.abstractPhysicalObject.type != Items.AbstractObjectType.RockFruit || obj.grabbedBy.Count > 0
                    || !AI.VisualContact(obj.firstChunk.pos, 0f))
                {
                    continue;
                }
                FoodItemRepresentation? rep = RepresentationFor(obj.abstractPhysicalObject);
                bool firstSpot = rep is null;
                if (rep is null)
                {
                    rep = AI.CreateTrackerRepresentationForItem(obj.abstractPhysicalObject);
                    AddItem(rep);
                }
                if (!rep.VisualContact)
                {
                    AI.FoodItemSpotted(firstSpot, rep);
                }
                rep.Seen(room.GetWorldCoordinate(obj.firstChunk.pos));
            }
        }
    }

    private FoodItemRepresentation? RepresentationFor(AbstractPhysicalObject item)
        => _items.Find(rep => rep.RepresentedItem == item);

    private float Distance(FoodItemRepresentation item)
        => item.BestGuessForPosition().Tile.FloatDist(AI.creature.pos.Tile);
}

/// <summary>
/// What a creature knows about one item: where it was last seen, whether it is in sight now, and
/// how long it has been tracked.
/// </summary>
public sealed class FoodItemRepresentation
{
    public readonly Tracker Parent;
    public readonly AbstractPhysicalObject RepresentedItem;
    public readonly float Priority;
    public readonly bool ForgetWhenNotVisible;
    public bool VisualContact;
    public int Age;
    private WorldCoordinate _lastSeenCoord;
    private bool _seenThisUpdate;

    public FoodItemRepresentation(Tracker parent, AbstractPhysicalObject item, float priority, bool forgetWhenNotVisible)
    {
        Parent = parent;
        RepresentedItem = item;
        Priority = priority;
        ForgetWhenNotVisible = forgetWhenNotVisible;
        _lastSeenCoord = item.pos;
    }

    public WorldCoordinate BestGuessForPosition() => VisualContact && RepresentedItem.realizedObject?.room is Room room
        ? room.GetWorldCoordinate(RepresentedItem.realizedObject.firstChunk.pos)
        : _lastSeenCoord;

    internal void Seen(WorldCoordinate coord)
    {
        _lastSeenCoord = coord;
        VisualContact = true;
        _seenThisUpdate = true;
    }

    internal void Update()
    {
        Age++;
        VisualContact = _seenThisUpdate;
        _seenThisUpdate = false;
    }
}
