/*
 * Models a battle board: a Width by Height block of normal squares split between the left and
 * right players at row Height / 2, plus Height spawn rows per player beyond each end. InitLogical
 * creates the squares and queues their ownership setup in one animation block and their placement
 * in another. InitSquares runs the first, and InitVisual returns an animation that orients the
 * board, then runs the second. On these maps sit detection of same-colored runs of three or more,
 * swap hints, refilling, front lines along ownership borders and per-player push power. Logical
 * clones copy this state, then repoint it at cloned squares and players.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Belretec;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Battle;
using Belretec.Common.Collections;
using Belretec.Battle.LogicalClone;
using Elrezo;
using AssetFileLoaders;

namespace Belretec.Battle
{
public class Field : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<Field>
{
    const int skewFrontBy = 0;
    
    /// <summary>
    /// Shared battle services such as players, battle parameters, GUI and unit spawner. It is set
    /// by InitLogical or copied by LogicalCloneInit, and most methods read it through the
    /// Singletons property.
    /// </summary>
    private Singletons singletons;

    public GameObject squareContainer;
    /// <summary>
    /// Placement in InitLogical and FieldMaskRect use these values. GetNormalSquare(Vector3),
    /// IsInVisibleArea and the collider size use Square.Width and Square.Height from Singletons
    /// instead.
    /// </summary>
    public float squareWidth = 8;
    public float squareHeight = 7;

    /// <summary>
    /// Board size in squares, read from the battle parameters in InitLogical; each spawn block
    /// reuses Height as its depth.
    /// </summary>
    private int width;
    private int height;

    public BattleTerrain terrain;

    [SerializeField] BoxCollider fieldCollider;
    /// <summary>
    /// Holds (Width - 1, Height - 1), twice the board center in square coordinates, so
    /// MirrorLocation can reflect a location with integer math: with Width 6 and Height 8 it is (5,
    /// 7).
    /// </summary>
    Square.SquareLoc fieldCenterDouble;
    /// <summary>
    /// Squares on the board itself, keyed by location with x from 0 to Width - 1 and y from 0 to
    /// Height - 1; AddNormalSquare keeps keys unique.
    /// </summary>
    IDictionary<Square.SquareLoc, Square> normalSquares
        = new OrderedDictionary<Square.SquareLoc, Square>(new Square.SquareLoc.SquareLocComparer());
    /// <summary>
    /// Spawn squares keyed by location: the left player's at y from -1 down to -Height, the right
    /// player's at y from Height up to 2 * Height - 1.
    /// </summary>
    IDictionary<Square.SquareLoc, Square> spawnSquares
        = new OrderedDictionary<Square.SquareLoc, Square>(new Square.SquareLoc.SquareLocComparer());
    List<GameObject> lightwalls = new List<GameObject>();
    /// <summary>
    /// Set when the block from InitVisual runs. While true, the square container is turned 180
    /// degrees and GetNormalSquare(Vector3) mirrors the cell it computes.
    /// </summary>
    bool inverted;
    /// <summary>
    /// One horizontal front line object per column x, kept between redraws and only moved; the
    /// other front line maps are emptied and refilled by each FieldWallsRedraw.
    /// </summary>
    Dictionary<int, GameObject> frontLinesHorizontal = new Dictionary<int, GameObject>();
    Dictionary<Square.SquareLoc, GameObject> frontLinesVertical = new Dictionary<Square.SquareLoc, GameObject>(new Square.SquareLoc.SquareLocComparer());
    Dictionary<Tuple<Square.SquareLoc, Square.SquareLoc>, GameObject> frontLineConnectors = new Dictionary<Tuple<Square.SquareLoc, Square.SquareLoc>, GameObject>();
    Dictionary<Tuple<Square.SquareLoc, Square.SquareLoc>, GameObject> frontLineCorners = new Dictionary<Tuple<Square.SquareLoc, Square.SquareLoc>, GameObject>();
    /// <summary>
    /// Terminal keys pair the segment location with true for the left end of the board (x = 0) and
    /// false for the right end (x = Width - 1).
    /// </summary>
    Dictionary<Tuple<Square.SquareLoc, bool>, GameObject> frontLineTerminals = new Dictionary<Tuple<Square.SquareLoc, bool>, GameObject>();

    /// <summary>
    /// Deferred blocks filled by InitLogical. initSquaresLogic assigns owners and registers
    /// squares, and initAnimFromLogical places them; each square's own Init animation is appended
    /// to its slot in initAnimFromLogical only when initSquaresLogic runs.
    /// </summary>
    AnimationBlockLibrary.AnimationBlock initAnimFromLogical;
    AnimationBlockLibrary.AnimationBlock initSquaresLogic;

    /// <summary>
    /// Extra world distance beyond the board edges, along x and z, that IsInVisibleArea still
    /// accepts.
    /// </summary>
    [SerializeField] float visibleAreaWidthMargin;
    [SerializeField] float visibleAreaHeightMargin;

    /// <summary>
    /// Plane through the field's own transform along its up axis, set when InitVisual's block runs;
    /// GetPositionOnField intersects rays with it.
    /// </summary>
    public Plane plane;

    public Singletons Singletons { get { return singletons; } }
    public int Width { get { return width; } }
    public int Height { get { return height; } }
    public GameObject AttackAreaCanvas
    {
        get
        {
            return terrain.attackArea;
        }
    }

    /// <summary>
    /// World position of the board center: squares are laid out around the container's origin, so
    /// this is where the container sits, or the field's own transform when no container is set.
    /// </summary>
    public Vector3 VisualCenter
    {
        get
        {
            if (squareContainer != null)
            {
                return squareContainer.transform.position;
            }
            else
            {
                return transform.position;
            }
        }
    }

    public Quaternion VisualRotation
    {
        get
        {
            if (squareContainer != null)
            {
                return squareContainer.transform.rotation;
            }
            else
            {
                return transform.rotation;
            }
        }
    }

    /// <summary>
    /// Board outline in the container's local x/z plane, centered on its origin and padded by a
    /// quarter of a square across and a third of a square deep; set by InitVisual and copied by
    /// clones.
    /// </summary>
    public Rect FieldMaskRect
    {
        get;
        protected set;
    }

    /// <summary>
    /// Battlefield創出.
    /// </summary>
    /// <param name='coroutineRunner'>
    /// Coroutine runner.
    /// </param>
    /// <param name='fieldData'>
    /// Field data.
    /// </param>
    /// <param name='callback'>
    /// Callback.
    /// </param>
    public static void CreateWithTerrain(MonoBehaviour coroutineRunner, BattleFieldData fieldData, Action<Field> callback)
    {
        // The prefab and the terrain load in a parallel group nested in a sequential one, so the
        // terrain is attached and callback called after both loads have reported completion
        // through f.
        var groupSequntialAnimationCollection = new AnimationBlockLibrary.SequentialAnimationCollection();

        var groupAsyncAnimationCollection = new AnimationBlockLibrary.ParallelAnimationCollection();
        groupSequntialAnimationCollection.Add(groupAsyncAnimationCollection);

        Field ret = null;
        // Each load step signals completion by calling f from its load callback; ret and terrain
        // are captured locals filled in just before that.
        groupAsyncAnimationCollection.Add(f => coroutineRunner.StartCoroutine(CreateCR(newField =>
        {
            ret = newField;
            f();
        })));
        BattleTerrain terrain = null;
        groupAsyncAnimationCollection.Add(f => coroutineRunner.StartCoroutine(BattleTerrain.CreateCR(fieldData, newTerrain =>
        {
            terrain = newTerrain;
            f();
        })));

        groupSequntialAnimationCollection.Add(() =>
        {
            ret.terrain = terrain;
        });

        groupSequntialAnimationCollection.Execute(() => callback(ret));
    }

    public static IEnumerator CreateCR(Action<Field> callback)
    {
        // Loads the shared field prefab and hands back a new instance of its Field component;
        // callback is called only when the load result is defined.
        return OneSceneSingletonMonoBehaviour<AssetDownloadManager>.Instance.LoadAsync<GameObject>("Battle/Common/Field", fieldPrefabOption =>
            {
                if (fieldPrefabOption.IsDefined)
                {
                    var field = (Instantiate(fieldPrefabOption.Get().GetComponent<Field>()));
                    callback(field);
                }
            }
        );
    }

    public void Init(Singletons singletons, bool inverted, Action<AnimationBlockLibrary.AnimationBlock> executionCallback)
    {
        // executionCallback receives InitVisual's block only after the queued square setup has
        // finished, because that setup appends each square's Init animation to the block's
        // placement steps.
        InitLogical(singletons);
        InitSquares(() => executionCallback(InitVisual(inverted)));
    }

    public void InitLogical(Singletons singletons)
    {
        var groupInitSquaresLogic = new AnimationBlockLibrary.SequentialAnimationCollection();
        initSquaresLogic = groupInitSquaresLogic;

        var groupInitAnimFromLogical = new AnimationBlockLibrary.SequentialAnimationCollection();
        initAnimFromLogical = groupInitAnimFromLogical;

        // Stored before width, height and frontPushPowers are read, since the Singletons property
        // used below returns this field.
        this.singletons = singletons;

        width = singletons.battleParameters.fieldWidth;
        height = singletons.battleParameters.fieldHeight;

        // Only the self and opponent players get an entry; GetFrontPushPower for any other key
        // throws from the dictionary lookup.
        frontPushPowers = new Dictionary<Player, int>(){{Singletons.players.SelfPlayer, 0}, {Singletons.players.OpponentPlayer, 0}};

        // ResetFrontPushPower zeroes the counts now and returns a block that resets the on-screen
        // counter, which becomes the first step of the visual setup.
        groupInitAnimFromLogical.Add(ResetFrontPushPower());

        // gizmos globals
        //      square origin at field center
        fieldCenterDouble = new Square.SquareLoc(Width - 1, Height - 1);

        // 8square
        for (int i = 0; i < Width; i++)
        {
            // Normal squares: each gets a placement step in initAnimFromLogical now, while
            // ownership, Init and registration wait in initSquaresLogic.
            for (int j = 0; j < Height; j++)
            {
                var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
                groupInitAnimFromLogical.Add(anim);

                var sq = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.Square();
                // Per-iteration copies: the lambdas below run later, and capturing i or j directly
                // would give every square the loop's final values.
                var x = i;
                var y = j;
                sq.transform.parent = squareContainer.transform;
                anim.Add(() =>
                {
                    // Centers square (x, y) in its cell and shifts by half the board: with
                    // squareWidth 8 and Width 6, x = 0 lands at 4 - 24 = -20 and x = 5 at 44 - 24
                    // = 20.
                    sq.transform.localPosition = new Vector3(squareWidth * x + squareWidth / 2, 0, squareHeight * y + squareHeight / 2)
                        - new Vector3(squareWidth * Width / 2, 0, squareHeight * Height / 2);
                    sq.transform.localRotation = Quaternion.identity;
                });
                // Rows from Height / 2 upward belong to the right player: with Height 8, rows 4 to
                // 7 are right and 0 to 3 left; with Height 7, rows 3 to 6 are right and 0 to 2
                // left.
                if (j >= Height / 2)
                {
                    groupInitSquaresLogic.Add(delegate ()
                    {
                        sq.Owner = singletons.players.RightPlayer;
                        // The square's Init animation is appended to this square's placement
                        // sequence, so it plays after the position is set.
                        anim.Add(sq.Init(x, y, this, false));
                        AddNormalSquare(sq);
                    });
                }
                else
                {
                    groupInitSquaresLogic.Add(delegate ()
                    {
                        sq.Owner = singletons.players.LeftPlayer;
                        anim.Add(sq.Init(x, y, this, false));
                        AddNormalSquare(sq);
                    });
                }
            }
        }

        // 16square
        for (int i = 0; i < Width; i++)
        {

            for (int j = 0; j < Height; j++)
            {
                var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
                groupInitAnimFromLogical.Add(anim);

                var sq = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.Square();
                var x = i;
                // Left spawn rows run from y = -1 for j = 0 down to y = -Height.
                var y = -j-1;
                sq.transform.parent = squareContainer.transform;
                anim.Add(() =>
                {
                    // The z offset does not depend on j, so every left spawn square of a column is
                    // placed at the same spot, half a square below the board's bottom edge.
                    sq.transform.localPosition = new Vector3(squareWidth * x + squareWidth / 2, 0, + -squareHeight / 2)
                        - new Vector3(squareWidth * Width / 2, 0, squareHeight * Height / 2);
                    sq.transform.localRotation = Quaternion.identity;
                });
                groupInitSquaresLogic.Add(delegate ()
                {
                    sq.Owner = singletons.players.LeftPlayer;
                    anim.Add(sq.Init(x, y, this, true));
                    AddSpawnSquare(sq);
                });
            }

            for (int j = 0; j < Height; j++)
            {
                var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
                groupInitAnimFromLogical.Add(anim);

                var sq = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.Square();
                var x = i;
                // Right spawn rows run from y = Height up to 2 * Height - 1.
                var y = j+Height;
                sq.transform.parent = squareContainer.transform;
                anim.Add(() =>
                {
                    // As on the left, all right spawn squares of a column share one spot, half a
                    // square beyond the top edge.
                    sq.transform.localPosition = new Vector3(squareWidth * x + squareWidth / 2, 0, +squareHeight * Height + squareHeight / 2)
                        - new Vector3(squareWidth * Width / 2, 0, squareHeight * Height / 2);
                    sq.transform.localRotation = Quaternion.identity;
                });
                groupInitSquaresLogic.Add(delegate ()
                {
                    sq.Owner = singletons.players.RightPlayer;
                    anim.Add(sq.Init(x, y, this, true));
                    AddSpawnSquare(sq);
                });
            }
        }
    }

    public void InitSquares(Action callback)
    {
        // Runs the queued ownership and registration steps; until callback fires, the square
        // dictionaries may be incomplete and the placement block lacks the squares' Init
        // animations.
        initSquaresLogic.Execute(callback);
    }

    public AnimationBlockLibrary.AnimationBlock InitVisual(bool inverted)
    {
        var groupInitAnims = new AnimationBlockLibrary.SequentialAnimationCollection();
        
        // The rotation is applied inside the block, so it takes effect when the animation runs,
        // not when InitVisual is called.
        groupInitAnims.Add(() => {
            this.inverted = inverted;
            
            if (inverted)
            {
                squareContainer.transform.Rotate(0, 180, 0);
            }
        });
        
        // re-draw field shared objects
        groupInitAnims.Add(() => {
            // The plane, collider and mask are computed from the container's transform at run
            // time, so they reflect the rotation applied by the previous step.
            plane = new Plane(transform.up, transform.position);
            fieldCollider.transform.position = this.VisualCenter;
            fieldCollider.transform.rotation = this.VisualRotation;
            // The collider spans the board's full width and depth in world units while keeping its
            // configured height.
            fieldCollider.size    = new Vector3(Width * Square.Width(this.Singletons),
                                                fieldCollider.size.y,
                                                Height * Square.Height(this.Singletons));
            fieldCollider.center  = this.VisualCenter + new Vector3(0, fieldCollider.size.y / 2, 0);
            Rect rect = new Rect();
            // Worked: with squareWidth 8, squareHeight 7 and a 6 by 8 board, the margins are 2 and
            // about 2.33, the rect is 50 by about 58.33 and starts at (-25, about -29.17), so it
            // is centered on the container.
            float marginWidth = squareWidth / 4;
            float marginHeight = squareHeight / 3;
            rect.width  = Width * squareWidth + marginWidth;
            rect.height = Height * squareHeight + marginHeight;
            rect.x = -squareWidth * Width / 2 - marginWidth * 0.5F;
            rect.y = -squareHeight * Height / 2 - marginHeight * 0.5F;
            this.FieldMaskRect = rect;
        });

        // The placement block from InitLogical runs last, after the container has been oriented.
        groupInitAnims.Add(initAnimFromLogical);
        
        return groupInitAnims;
    }

    public void LogicalCloneInit(Field source, LogicalCloneManager cm)
    {
        // The source is registered first so later reference updates can map it to this clone.
        cm.RegisterObject(source, this);

        singletons = source.singletons;
        squareWidth = source.squareWidth;
        squareHeight = source.squareHeight;
        width = source.width;
        height = source.height;
        inverted = source.inverted;
        fieldCenterDouble = source.fieldCenterDouble;
        this.FieldMaskRect = source.FieldMaskRect;
        // These copies still hold the source's squares until UpdateLogicalCloneReferences swaps
        // them; visual fields such as squareContainer, terrain and the front line objects are not
        // copied.
        normalSquares = new OrderedDictionary<Square.SquareLoc, Square>(source.normalSquares, new Square.SquareLoc.SquareLocComparer());
        spawnSquares = new OrderedDictionary<Square.SquareLoc, Square>(source.spawnSquares, new Square.SquareLoc.SquareLocComparer());
        frontPushPowers = new Dictionary<Player, int>(source.frontPushPowers);
    }

    public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
    {
        // Second clone pass: each square entry is replaced by its clone when the manager has one
        // and kept otherwise, while push power entries whose player has no clone are dropped.
        cm.UpdateThis(ref singletons);
        
        // The maps are rebuilt as plain Dictionary copies with the same comparer instead of being
        // edited while they are enumerated.
        var nSquares = new Dictionary<Square.SquareLoc, Square>(normalSquares, new Square.SquareLoc.SquareLocComparer());
        foreach (var kvp in normalSquares)
        {
            var newSq = cm.GetNew(kvp.Value);
            if (newSq != null)
            {
                nSquares[kvp.Key] = newSq;
            }
        }
        normalSquares = nSquares;
        
        var sSquares = new Dictionary<Square.SquareLoc, Square>(spawnSquares, new Square.SquareLoc.SquareLocComparer());
        foreach (var kvp in spawnSquares)
        {
            var newSq = cm.GetNew(kvp.Value);
            if (newSq != null)
            {
                sSquares[kvp.Key] = newSq;
            }
        }
        spawnSquares = sSquares;
        
        var fpps = new Dictionary<Player, int>();
        foreach (var kvp in frontPushPowers)
        {
            var newPlayer = cm.GetNew(kvp.Key);
            if (newPlayer != null)
            {
                fpps[newPlayer] = kvp.Value;
            }
        }
        frontPushPowers = fpps;
    }

    public Square GetNormalSquare(Square.SquareLoc loc)
    {
        // Returns null for locations outside the board, including spawn rows.
        return normalSquares.GetValueOrDefault(loc, null);
    }

    public Square GetNormalSquare(int x, int y)
    {
        return GetNormalSquare(new Square.SquareLoc(x, y));
    }

    public Square GetNormalSquare(Vector3 position)
    {
        // Shifts the point so the board's lower-left corner is the origin, then divides by the
        // square size: with VisualCenter at the origin, Square.Width 8 and Width 6, x = -20
        // becomes 4 and falls in column 0.
        Vector3 transformedPosition = position - (VisualCenter - new Vector3(Square.Width(this.Singletons) * Width / 2, 0, Square.Height(this.Singletons) * Height / 2));
        int x = Mathf.FloorToInt(transformedPosition.x / Square.Width(this.Singletons));
        // Points outside the board return null; the point's own y coordinate plays no part.
        if (x < 0 || x >= Width)
        {
            return null;
        }

        int y = Mathf.FloorToInt(transformedPosition.z / Square.Height(this.Singletons));
        if (y < 0 || y >= Height)
        {
            return null;
        }
        if (inverted == false)
        {
            return GetNormalSquare(x, y);
        }
        else
        {
            // When inverted the container is turned 180 degrees, so the computed cell is mirrored
            // to find the square actually shown there.
            return GetNormalSquare(this.MirrorLocation(new Square.SquareLoc(x, y)));
        }
    }

    public Square GetNormalOrSpawnSquare(Square.SquareLoc loc)
    {
        // Normal squares take precedence; a location in neither map yields null.
        return normalSquares.GetValueOrDefault(loc, spawnSquares.GetValueOrDefault(loc, null));
    }

    public Square GetNormalOrSpawnSquare(int x, int y)
    {
        return GetNormalOrSpawnSquare(new Square.SquareLoc(x, y));
    }

    public List<Square> AllSquares
    {
        get
        {
            // Builds a new list on each call, normal squares first and then spawn squares;
            // changing it does not change the field.
            var l = new List<Square>(normalSquares.Values);
            l.AddRange(spawnSquares.Values);
            return l;
        }
    }

    public List<Square> AllNormalSquares
    {
        get
        {
            return new List<Square>(normalSquares.Values);
        }
    }

    /// <summary>
    /// Camp means the spawn block: y &lt; 0 for the left player and y &gt;= Height for any other
    /// player, so board rows are in no one's camp.
    /// </summary>
    public bool IsInCampOf(Player player, Square.SquareLoc location)
    {
        if (this.Singletons.players.LeftPlayer == player)
        {
            return location.y < 0;
        }
        else
        {
            return location.y >= Height;
        }
    }

    public bool IsProtectedSquare(Square.SquareLoc location)
    {
        // Rows within fieldProtectedRows of either edge are protected: with Height 8 and 2
        // protected rows, rows 0, 1, 6 and 7 qualify, and so does every spawn row.
        return (location.y < this.Singletons.battleParameters.fieldProtectedRows || location.y > Height - this.Singletons.battleParameters.fieldProtectedRows - 1);
    }

    public Square.SquareLoc MirrorLocation(Square.SquareLoc location)
    {
        // Reflects through the board center: with Width 6 and Height 8, (0, 0) maps to (5, 7) and
        // (2, 3) to (3, 4).
        return new Square.SquareLoc(-location.x + fieldCenterDouble.x, -location.y + fieldCenterDouble.y);
    }
    public bool AddNormalSquare(Square sq)
    {
        // A square whose location is already registered is not added and false is returned; the
        // first one stays.
        if (normalSquares.ContainsKey(sq.location))
        {
            return false;
        }
        normalSquares.Add(sq.location, sq);
        return true;
    }

    public bool AddSpawnSquare(Square sq)
    {
        if (spawnSquares.ContainsKey(sq.location))
        {
            return false;
        }
        spawnSquares.Add(sq.location, sq);
        return true;
    }

    public bool IsInVisibleArea(Vector3 position)
    {
        // Builds a box in x and z around VisualCenter, half the board plus the margin on each
        // side; height is ignored and the edges count as inside. With Square.Width 8, Width 6 and
        // a width margin of 5, x from -29 to 29 passes.
        var maxPoint = this.VisualCenter + new Vector3(Square.Width(this.Singletons) * this.Width / 2 + this.visibleAreaWidthMargin, 0, Square.Height(this.Singletons) * this.Height / 2 + this.visibleAreaHeightMargin);
        var minPoint = this.VisualCenter - new Vector3(Square.Width(this.Singletons) * this.Width / 2 + this.visibleAreaWidthMargin, 0, Square.Height(this.Singletons) * this.Height / 2 + this.visibleAreaHeightMargin);
        if ((position.x <= maxPoint.x) && (position.z <= maxPoint.z) && (position.x >= minPoint.x) && (position.z >= minPoint.z))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void HighlightSelfAreaOff()
    {
        // Writes the color into the shared material of the first normal square, which changes
        // every renderer sharing that material; an empty board does nothing.
        if (this.normalSquares.Count <= 0)
        {
            return;
        }

        var chooseSq = this.normalSquares.Values.First();
        chooseSq.squareColor.sharedMaterial.color = this.terrain.untouchableTileColor;
    }


    public void HighlightSelfSoldierOff()
    {
        // Only self-owned squares holding a non-captain unit are affected, and each such unit is
        // treated as a Soldier; this variant passes true, HighlightSelfSoldier passes false.
        foreach (var sq in AllSquares)
        {
            if (sq.unit == null)
            {
                continue;
            }

            if ((sq.Owner != this.singletons.players.SelfPlayer) || sq.unit.IsCaptainUnit)
            {
                continue;
            }

            ((Soldier)sq.unit).ChangeMaterialColor(true);
        }
    }

    public void HighlightSelfArea()
    {
        if (this.normalSquares.Count <= 0)
        {
            return;
        }

        var chooseSq = this.normalSquares.Values.First();
        chooseSq.squareColor.sharedMaterial.color = this.terrain.touchableTileColor;
    }

    public void HighlightSelfSoldier()
    {
        foreach (var sq in AllSquares)
        {
            if (sq.unit == null)
            {
                continue;
            }

            if ((sq.Owner != this.singletons.players.SelfPlayer) || sq.unit.IsCaptainUnit)
            {
                continue;
            }

            ((Soldier)sq.unit).ChangeMaterialColor(false);
        }
    }

    public void SetCollider(bool enabled)
    {
        this.fieldCollider.enabled = enabled;
    }

    public void ColliderPointerDown(UnityEngine.EventSystems.BaseEventData ed)
    {
        // Any press on the board collider just fires the GUI's doNotTouch trigger.
        this.Singletons.battleGUI.doNotTouch.Trigger();
    }

    /// <summary>
    /// One connected group of runs found from a single unit: sets holds each run of three or more
    /// keyed by its x or y, and units is their union.
    /// </summary>
    public class FieldMatch
    {
        public readonly Player player;
        public readonly UnitColor color;
        public readonly HashSet<Unit> units;
        public readonly HashSet<SortedDictionary<int, Unit>> sets;
        private FieldMatch() {}
        public FieldMatch(HashSet<SortedDictionary<int, Unit>> sets)
        {
            this.sets = sets;

            units = new HashSet<Unit>();
            foreach (var set in sets)
            {
                // player and color are reset for each set, so the values kept come from the first
                // unit of the last set enumerated; every set in a group has one color. With no
                // sets, player stays null and color None.
                player = null;
                color = UnitColor.None;

                foreach (var unit in set.Values)
                {
                    if (color == UnitColor.None)
                    {
                        color = unit.Color;
                    }

                    if (player == null)
                    {
                        player = unit.Owner;
                    }

                    units.Add(unit);
                }
            }
        }

        /// <summary>
        /// True when no run reached three units.
        /// </summary>
        public bool Empty { get { return units.Count == 0; } }
    }

    public class FieldSquareOwnerships
    {
        /// <summary>
        /// Copy of the owner of each normal square; later owner changes on the squares don't show
        /// in it, and spawn locations have no entry, so looking them up throws.
        /// </summary>
        private Dictionary<Square.SquareLoc, Player> owners;
        private FieldSquareOwnerships() {}
        public Dictionary<Square.SquareLoc, Player> Owners { get { return owners; } }
        public static FieldSquareOwnerships Create(Field field)
        {
            var ret = new FieldSquareOwnerships();
            ret.owners = new Dictionary<Square.SquareLoc, Player>(new Square.SquareLoc.SquareLocComparer());
            foreach (var kvp in field.normalSquares)
            {
                var sq = kvp.Value;
                ret.owners[sq.location] = sq.Owner;
            }
            return ret;
        }
    }

    /// <summary>normalSquareに含まれるUnitをフィールドから検索する。</summary>
    public ICollection<FieldMatch> FindMatches()
    {
        return FindMatches(normalSquares.Values);
    }

    public ICollection<FieldMatch> FindMatches(ICollection<Square> eligibleSquares)
    {
        // Matches are searched per player, so runs never cross an ownership boundary; the right
        // player's results are added into the left player's collection.
        var matches = FindMatches(Singletons.players.LeftPlayer, eligibleSquares);
        foreach (var match in FindMatches(Singletons.players.RightPlayer, eligibleSquares))
        {
            matches.Add(match);
        }
        return matches;
    }

    /// <summary>normalSquareに含まれるUnitをフィールドから検索する。</summary>
    public ICollection<FieldMatch> FindMatches(Player player)
    {
        return FindMatches(player, normalSquares.Values);
    }

    public ICollection<FieldMatch> FindMatches(Player player, ICollection<Square> eligibleSquares)
    {
        // Keeps only squares currently owned by the player; the walk in FindMatchesFromUnitCore
        // also stops at squares outside this set.
        var eligibleUnits = new HashSet<Square>();
        foreach (var sq in eligibleSquares)
        {
            if (sq.Owner == player)
            {
                eligibleUnits.Add(sq);
            }
        }
        return FindMatchesCore(eligibleUnits);
    }

    private ICollection<FieldMatch> FindMatchesCore(ICollection<Square> eligibleSquares)
    {
        var ret = new HashSet<FieldMatch>();

        // A unit already inside a recorded match is skipped, so a group found from one of its
        // members is not found again from another.
        foreach (var sq in eligibleSquares)
        {
            if (sq.unit == null)
                continue;
            var u = sq.unit;
            // 既に見が終わっているユニットだったらスキップ
            {
                bool alreadyFound = false;
                foreach (var usedMatch in ret)
                {
                    if (usedMatch.units.Contains(u))
                    {
                        alreadyFound = true;
                        break;
                    }
                }
                if (alreadyFound)
                {
                    continue;
                }
            }
            // Units in no run of three give an empty FieldMatch, which is dropped.
            var m = FindMatchesFromUnit(u, eligibleSquares);
            if (!m.Empty)
            {
                ret.Add(m);
            }
        }

        return ret;
    }
    private FieldMatch FindMatchesFromUnit(Unit u, ICollection<Square> eligibleSquares)
    {
        // State shared across the recursion: ret collects runs, alreadyCalled stops re-entering a
        // unit, and the two ignore sets stop a run from being scanned again from another of its
        // members in the same direction.
        var ret = new HashSet<SortedDictionary<int, Unit>>();
        var alreadyCalled = new HashSet<Unit>();
        var ignoreHorizontal = new HashSet<Unit>();
        var ignoreVertical = new HashSet<Unit>();
        FindMatchesFromUnitCore(u, eligibleSquares, ret, alreadyCalled, ignoreHorizontal, ignoreVertical);
        return new FieldMatch(ret);
    }

    /// <summary>
    /// Scans the unit's row and column, then recurses into each member of a qualifying run, so
    /// crossing runs form one group. Example: a row of three red units whose middle one also heads
    /// a column of three gives two sets and five units.
    /// </summary>
    private void FindMatchesFromUnitCore(Unit u, ICollection<Square> eligibleSquares, HashSet<SortedDictionary<int, Unit>> ret, HashSet<Unit> alreadyCalled, HashSet<Unit> ignoreHorizontal, HashSet<Unit> ignoreVertical)
    {
        alreadyCalled.Add(u);
        var owner = u.Owner;

        var matchesHorizontal = new SortedDictionary<int, Unit>();
        // Skipped when this unit was already covered by a horizontal scan, since the run through
        // it would be the same.
        if (!ignoreHorizontal.Contains(u))
        {
            ignoreHorizontal.Add(u);
            // Runs are keyed by x here and by y below, so each SortedDictionary lists its units in
            // board order, which HighlightMatchSet uses for its first and last units.
            matchesHorizontal.Add(u.Square.location.x, u);

            var s = u.Square;

            // left
            {
                var ex = s.AtLeft;
                while (true)
                {
                    // The walk stops at the board edge, at a square outside the eligible set, an
                    // empty square, a square not owned by this unit's owner, or a unit of another
                    // color.
                    if (ex == null)
                        break;
                    if (!eligibleSquares.Contains(ex))
                        break;
                    var x = ex.unit;
                    if (x == null)
                        break;
                    if (ex.Owner != owner)
                        break;
                    if (x.Color != u.Color)
                        break;

                    matchesHorizontal.Add(ex.location.x, ex.unit);
                    ignoreHorizontal.Add(ex.unit);

                    ex = ex.AtLeft;
                }
            }
            // right
            {
                var ex = s.AtRight;
                while (true)
                {
                    if (ex == null)
                        break;
                    if (!eligibleSquares.Contains(ex))
                        break;
                    var x = ex.unit;
                    if (x == null)
                        break;
                    if (ex.Owner != owner)
                        break;
                    if (x.Color != u.Color)
                        break;

                    matchesHorizontal.Add(ex.location.x, ex.unit);
                    ignoreHorizontal.Add(ex.unit);

                    ex = ex.AtRight;
                }
            }

            // Only runs of three or more are kept; shorter scans still mark their units in
            // ignoreHorizontal.
            if (matchesHorizontal.Count >= 3)
            {
                ret.Add(matchesHorizontal);
            }
        }

        var matchesVertical = new SortedDictionary<int, Unit>();
        if (!ignoreVertical.Contains(u))
        {
            ignoreVertical.Add(u);
            matchesVertical.Add(u.Square.location.y, u);

            var s = u.Square;
            // top
            {
                var ex = s.AtTop;
                while (true)
                {
                    if (ex == null)
                        break;
                    if (!eligibleSquares.Contains(ex))
                        break;
                    var x = ex.unit;
                    if (x == null)
                        break;
                    if (ex.Owner != owner)
                        break;
                    if (x.Color != u.Color)
                        break;

                    matchesVertical.Add(ex.location.y, ex.unit);
                    ignoreVertical.Add(ex.unit);

                    ex = ex.AtTop;
                }
            }
            // bottom
            {
                var ex = s.AtBottom;
                while (true)
                {
                    if (ex == null)
                        break;
                    if (!eligibleSquares.Contains(ex))
                        break;
                    var x = ex.unit;
                    if (x == null)
                        break;
                    if (ex.Owner != owner)
                        break;
                    if (x.Color != u.Color)
                        break;

                    matchesVertical.Add(ex.location.y, ex.unit);
                    ignoreVertical.Add(ex.unit);

                    ex = ex.AtBottom;
                }
            }
            if (matchesVertical.Count >= 3)
            {
                ret.Add(matchesVertical);
            }
        }

        // call next
        if (matchesHorizontal.Count >= 3)
        {
            foreach (var next in matchesHorizontal.Values)
            {
                if (alreadyCalled.Contains(next) == false)
                {
                    FindMatchesFromUnitCore(next, eligibleSquares, ret, alreadyCalled, ignoreHorizontal, ignoreVertical);
                }
            }
        }
        if (matchesVertical.Count >= 3)
        {
            foreach (var next in matchesVertical.Values)
            {
                if (alreadyCalled.Contains(next) == false)
                {
                    FindMatchesFromUnitCore(next, eligibleSquares, ret, alreadyCalled, ignoreHorizontal, ignoreVertical);
                }
            }
        }
    }


    /// <summary>normalSquareに含まれるUnitをフィールドから検索する。</summary>
    public ICollection<Unit.SwapMove> FindPossibleMoves(Player player, bool captainsNotImportant)
    {
        // Each adjacent pair is tried once, from its left or lower square toward the right and top
        // neighbors of the same owner. A swap counts when the colors differ, or when they match, a
        // captain is involved and captainsNotImportant is false.
        var ret = new List<Unit.SwapMove>();
        foreach (var sq in normalSquares.Values)
        {
            if (sq.Owner != player)
            {
                continue;
            }
            
            var atRight = sq.AtRight;
            if (atRight != null && atRight.unit != null && atRight.Owner == player &&
                (sq.unit.Color != atRight.unit.Color
                 || (sq.unit.Color == atRight.unit.Color 
                     && !captainsNotImportant
                     && (sq.unit.IsCaptainUnit || atRight.unit.IsCaptainUnit)))
                )
            {
                ret.Add(new Unit.SwapMove(sq.location, atRight.location));
            }
            
            var atTop = sq.AtTop;
            if (atTop != null && atTop.unit != null && atTop.Owner == player &&
                (sq.unit.Color != atTop.unit.Color
                 || (sq.unit.Color == atTop.unit.Color 
                     && !captainsNotImportant
                     && (sq.unit.IsCaptainUnit || atTop.unit.IsCaptainUnit)))
                )
            {
                ret.Add(new Unit.SwapMove(sq.location, atTop.location));
            }
        }
        return ret;
    }

    public class MatchingMove
    {
        public readonly Unit.SwapMove move;
        public readonly FieldMatch selectedMatches;
        public readonly FieldMatch targetMatches;
        public MatchingMove(Unit.SwapMove move, FieldMatch selectedMatches, FieldMatch targetMatches)
        {
            this.move = move;
            this.selectedMatches = selectedMatches;
            this.targetMatches = targetMatches;
        }
    }
    
    public ICollection<MatchingMove> FindMatchingMoves(Player player, bool captainsNotImportant)
    {
        var possibleMoves = FindPossibleMoves(player, captainsNotImportant);
        
        return FindMatchingMoves(possibleMoves);
    }
    
    public ICollection<MatchingMove> FindMatchingMoves(ICollection<Unit.SwapMove> possibleMoves)
    {
        // Each move is tried by swapping the two units logically, searching runs from both units
        // over the normal squares and swapping back; moves that create a run on either side are
        // kept.
        var matchingMoves = new List<MatchingMove>();
        foreach (var move in possibleMoves)
        {
            var m = move;
            var selected = GetNormalOrSpawnSquare(m.selected).unit;
            var target = GetNormalOrSpawnSquare(m.target).unit;
            // The reverse SwapLogical must follow the search; without it the next move would be
            // tested on a changed board.
            Unit.SwapLogical(selected, target);
            var sMatches = FindMatchesFromUnit(selected, normalSquares.Values);
            var tMatches = FindMatchesFromUnit(target, normalSquares.Values);
            if (!sMatches.Empty || !tMatches.Empty)
            {
                matchingMoves.Add(new MatchingMove(m, sMatches, tMatches));
            }
            Unit.SwapLogical(target, selected);
        }
        return matchingMoves;
    }

    /// <summary>
    /// Pairs an effect with its cleanup: endAnim removes what anim created and reads objects that
    /// anim assigns, so it must run after anim.
    /// </summary>
    public class FieldAnimationWithEnd
    {
        public AnimationBlockLibrary.AnimationBlock anim;
        public AnimationBlockLibrary.AnimationBlock endAnim;
        public FieldAnimationWithEnd(AnimationBlockLibrary.AnimationBlock anim, AnimationBlockLibrary.AnimationBlock endAnim)
        {
            this.anim = anim;
            this.endAnim = endAnim;
        }
    }

    public FieldAnimationWithEnd HighlightMatches(ICollection<FieldMatch> matches, Player player = null, bool ignoreOpponent = false)
    {
        var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
        var endAnim = new AnimationBlockLibrary.ParallelAnimationCollection();

        foreach (var match in matches)
        {
            // With ignoreOpponent, only matches whose player equals the given player are shown.
            if (ignoreOpponent && match.player != player)
            {
                continue;
            }
            var anims = HighlightMatch(match);
            anim.Add(anims.anim);
            endAnim.Add(anims.endAnim);
        }

        return new FieldAnimationWithEnd(anim, endAnim);
    }

    public FieldAnimationWithEnd HighlightMatch(FieldMatch match)
    {
        var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
        var endAnim = new AnimationBlockLibrary.ParallelAnimationCollection();

        foreach (var set in match.sets)
        {
            var anims = HighlightMatchSet(set, match.color);
            anim.Add(anims.anim);
            endAnim.Add(anims.endAnim);
        }

        return new FieldAnimationWithEnd(anim, endAnim);
    }

    public FieldAnimationWithEnd HighlightMatchSet(SortedDictionary<int, Unit> set, UnitColor color)
    {
        var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
        var endAnim = new AnimationBlockLibrary.ParallelAnimationCollection();

        MatchEffects matchEffectPrefabs = OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.matchEffects.Get(color);
        Unit firstUnit = set.Values.First();
        Unit lastUnit = set.Values.Last();

        AnimatorHelper linePrefab;
        // Same row at both ends means a horizontal run; the line prefab is also picked by run
        // length.
        if (firstUnit.Square.location.y == lastUnit.Square.location.y)
        {
            linePrefab = matchEffectPrefabs.GetLineX(set.Count);
        }
        else
        {
            linePrefab = matchEffectPrefabs.GetLineY(set.Count);
        }

        anim.Add(new AnimationBlockLibrary.SingleAnimation(

                cb =>
                {
                    var line = UnityEngine.Object.Instantiate(linePrefab);
                    // The line sits midway between the first and last unit. Animation events 0 to
                    // Count - 1 each spawn a burst on one unit in order, and event Count completes
                    // this step through cb; with three units, events 0, 1 and 2 spawn bursts and
                    // event 3 ends the step.
                    line.transform.position = Vector3.Lerp(firstUnit.transform.position, lastUnit.transform.position, 0.5F);
                    int i = 0;
                    foreach (var targetUnit in set.Values)
                    {
                        line.AddAnimationEventOneTimeListener(i, () =>
                        {
                            var effect = UnityEngine.Object.Instantiate(matchEffectPrefabs.comboIndivisual);
                            effect.transform.position = targetUnit.transform.position;
                        });
                        i++;
                    }
                    line.AddAnimationEventOneTimeListener(i, cb);
                }
            ));

        var group = new AnimationBlockLibrary.ParallelAnimationCollection();
        anim.Add(group);

        // After the line step, every unit is marked matched and a cached connector piece is placed
        // midway between each pair of neighbors in the run.
        Unit last = null;
        foreach (var u in set.Values)
        {
            var unit = u;
            group.Add(new AnimationBlockLibrary.SingleAnimation(() => unit.MatchedVisible = true));
            if (last != null)
            {
                var last2 = last;
                // endObj and factory are per-pair locals filled only when the step runs, so the
                // release in endAnim must run after anim; a run of n units yields n - 1 releases.
                UnitMatchedEffect endObj = null;
                CachedFactory.UnitMatchedEffectCache factory = null;
                if (last2.Square.location.y == unit.Square.location.y)
                {
                    group.Add(new AnimationBlockLibrary.SingleAnimation(
                                                                         () =>
                                                                        {

                                                                            factory = OneSceneSingletonMonoBehaviour<Factories>.Instance.cached.unitMatchedHorizontal;
                                                                            endObj = factory.Get();
                                                                            endObj.Color = color;
                                                                            endObj.transform.position = Vector3.Lerp(unit.transform.position, last2.transform.position, 0.5F);
                                                                        }
                                                                            ));
                }
                if (last2.Square.location.x == unit.Square.location.x)
                {
                    
                    group.Add(new AnimationBlockLibrary.SingleAnimation(
                                                                         () =>
                                                                        {
                                                                            factory = OneSceneSingletonMonoBehaviour<Factories>.Instance.cached.unitMatchedVertical;
                                                                            endObj = factory.Get();
                                                                            endObj.Color = color;
                                                                            endObj.transform.position = Vector3.Lerp(unit.transform.position, last2.transform.position, 0.5F);
                                                                        }
                                                                            ));
                }
                endAnim.Add(new AnimationBlockLibrary.SingleAnimation(() => factory.Release(endObj)));
            }
            last = unit;
        }

        return new FieldAnimationWithEnd(anim, endAnim);
    }

    public AnimationBlockLibrary.AnimationBlock HighlightMatchesOff()
    {
        // Clears the matched flag on every unit currently on a normal square; units on spawn
        // squares are left as they are.
        var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
        foreach (var sq in normalSquares.Values)
        {
            if (sq.unit != null)
            {
                var u = sq.unit;
                anim.Add(new AnimationBlockLibrary.SingleAnimation(() => u.MatchedVisible = false));
            }
        }
        return anim;
    }

    public FieldAnimationWithEnd HighlightMatchingMoves(ICollection<MatchingMove> moves)
    {
        var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
        var endAnim = new AnimationBlockLibrary.ParallelAnimationCollection();

        foreach (var move in moves)
        {
            // Both arrows sit midway between the two units: the selected side's arrow faces the
            // target, the target side's faces the selected unit, and each appears only when that
            // side makes a run.
            var selected = GetNormalOrSpawnSquare(move.move.selected).unit;
            var target = GetNormalOrSpawnSquare(move.move.target).unit;

            HintArrow selectedArrow = null;
            HintArrow targetArrow = null;

            if (!move.selectedMatches.Empty)
            {
                var color = move.selectedMatches.color;
                anim.Add(new AnimationBlockLibrary.SingleAnimation(
                    () =>
                        {
                            selectedArrow = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.HintArrow();
                            selectedArrow.Color = color;
                            selectedArrow.transform.position = Vector3.Lerp(selected.transform.position, target.transform.position, 0.5F);
                            selectedArrow.transform.LookAt(target.transform.position);
                        }));
                endAnim.Add(new AnimationBlockLibrary.SingleAnimation(
                    () => 
                        {
                            UnityEngine.Object.Destroy(selectedArrow.gameObject);
                        }
                    ));
            }
            if (!move.targetMatches.Empty)
            {
                var color = move.targetMatches.color;
                anim.Add(new AnimationBlockLibrary.SingleAnimation(
                    () =>
                        {
                            targetArrow = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.HintArrow();
                            targetArrow.Color = color;
                            targetArrow.transform.position = Vector3.Lerp(selected.transform.position, target.transform.position, 0.5F);
                            targetArrow.transform.LookAt(selected.transform.position);
                        }));
                endAnim.Add(new AnimationBlockLibrary.SingleAnimation(
                    () => 
                        {
                            UnityEngine.Object.Destroy(targetArrow.gameObject);
                        }
                    ));
            }

            // When both sides make runs, both arrows, which share the same midpoint, are set
            // slanted.
            if (!move.selectedMatches.Empty && !move.targetMatches.Empty)
            {
                anim.Add(new AnimationBlockLibrary.SingleAnimation(
                    () =>
                        {
                            selectedArrow.Slanted = true;
                            targetArrow.Slanted = true;
                        }));
            }
        }

        return new FieldAnimationWithEnd(anim, endAnim);
    }

    public AnimationBlockLibrary.AnimationBlock FillAllEmptySquares()
    {
        // After filling, non-captain units caught in any run get a new random color, repeating
        // until FindMatches finds nothing.
        return FillAllEmptySquares(() =>
        {
            var matches = FindMatches();
            while (matches.Count != 0)
            {
                foreach (var match in matches)
                {
                    foreach (var unit in match.units)
                    {
                        if (!unit.IsCaptainUnit)
                        {
                            unit.SetRandomColor();
                        }
                    }
                }
                matches = FindMatches();
            }
        });
    }

    public AnimationBlockLibrary.AnimationBlock FillAllEmptySquares(Dictionary<Square.SquareLoc, UnitColor> colors)
    {
        // Applies given colors instead of random ones; captains keep theirs and squares with no
        // entry keep the spawned color.
        return FillAllEmptySquares(() =>
        {
            foreach (var sq in AllSquares)
            {
                if (!colors.ContainsKey(sq.location))
                {
                    continue;
                }
                if (!sq.unit.IsCaptainUnit)
                {
                    sq.unit.Color = colors[sq.location];
                }
            }
        });
    }

    private AnimationBlockLibrary.AnimationBlock FillAllEmptySquares(Action colorIniter)
    {
        var seq = new AnimationBlockLibrary.SequentialAnimationCollection();

        // A single list from AllSquares, used both for spawning and for the color pass below.
        var sqNum = AllSquares;
        var group = new AnimationBlockLibrary.ParallelAnimationCollection();
        seq.Add(group);
        for (int i = 0; i < sqNum.Count; i++)
        {
            var sq = sqNum[i];
            // Only free squares get a new soldier; each spawn animation is its own sequence inside
            // one parallel group.
            if (!sq.IsFree)
            {
                continue;
            }
            var unitSeq = new AnimationBlockLibrary.SequentialAnimationCollection();
            group.Add(unitSeq);
            var spawnResult = singletons.unitSpawner.SpawnSoldier(singletons, sq, sq.Owner);
            var unit = spawnResult.Item1;
            unitSeq.Add(spawnResult.Item2);
            // Soldiers created on spawn squares are hidden once their spawn animation ends.
            if (sq.IsSpawnSquare)
            {
                unitSeq.Add(() => unit.Visible = false);
            }
        }
        // colorIniter runs immediately, after the logical spawns and before any animation plays,
        // so it sees the filled board.
        DelegateExtensions.SafeCall(colorIniter);

        // Non-burst-animationであることに注意
        var group2 = new AnimationBlockLibrary.ParallelAnimationCollection();
        seq.Add(group2);
        for (int i = 0; i < sqNum.Count; i++)
        {
            var unit = sqNum[i].unit;
            if (unit != null && !unit.IsCaptainUnit)
            {
                // The color is read now, after colorIniter has set it, and shown only when the
                // block runs; units already on the board are included too.
                UnitColor color = unit.Color;
                group2.Add(() => unit.UpdateVisibleColor(color));
            }
        }

        return seq;
    }

    public Dictionary<Unit, AnimationBlockLibrary.AnimationBlock> Respawn()
    {
        
        var ret = new Dictionary<Unit, AnimationBlockLibrary.AnimationBlock>();
        // 盤面外2マスに存在するSquareが対象
        // １行しかないSquareに到達は，死亡ユニットが前線を超えて自陣2マスより前進したときのみ
        foreach (var kvp in spawnSquares)
        {
            var sq = kvp.Value;
            // Only the outermost spawn row of each camp is refilled: with Height 8, y = -8 on the
            // left and y = 15 on the right; occupied squares are skipped.
            if (sq.location.y != -Height && sq.location.y != Height * 2 - 1)
            {
                continue;
            }
            
            if (sq.unit != null)
            {
                continue;
            }
            
            var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
            var spawnResult = singletons.unitSpawner.SpawnSoldier(singletons, sq, sq.Owner);
            seq.Add(spawnResult.Item2);
            seq.Add(new AnimationBlockLibrary.SingleAnimation(() => spawnResult.Item1.Visible = false));
            
            // Each new unit maps to its own block, which spawns it and then hides it, so callers
            // can play them per unit.
            ret.Add(spawnResult.Item1, seq);
        }
        return ret;
    }
    
    #region [Function]AreaHighlight
    public void HighlightArea(AreaHighlight areaHighlight, Vector3 position, Quaternion rotation)
    {
        // Parented to the attack area canvas keeping its world pose, then placed at the canvas
        // height and given the passed rotation composed with the canvas's own.
        areaHighlight.transform.SetParent(this.AttackAreaCanvas.transform, true);
        areaHighlight.transform.position = new Vector3(position.x, this.AttackAreaCanvas.transform.position.y, position.z);
        areaHighlight.transform.rotation = rotation;
        areaHighlight.transform.rotation *= this.AttackAreaCanvas.transform.rotation;
    }
    #endregion

    #region [Function]SquareHighlight
    [Obsolete]
    public void HighlightSquares(List<Square> squares, bool highlightAroundFieldEdges = false)
    {
        this.HighlightSquaresOff();
    }

    [Obsolete]
    public void HighlightSquaresOff()
    {
        // Destroys every recorded light wall and empties the list.
        for (int i = 0; i < this.lightwalls.Count; i++)
        {
            UnityEngine.Object.Destroy(this.lightwalls[i]);
        }
        this.lightwalls.Clear();
    }
    #endregion


    public GameObject GetMarker(int x)
    {
        // Returns the horizontal front line object for column x; the lookup throws if no line has
        // been drawn in that column yet.
        return frontLinesHorizontal[x];
    }

    public void FieldWallsRedraw()
    {
        // Redraws from a fresh copy of the current owners.
        FieldWallsRedraw(GetCurrentSquareOwnerships());
    }
    public void FieldWallsRedraw(FieldSquareOwnerships owners)
    {
        // The owner copy is also handed to DamageReductionAreaHighlight's cache.
        DamageReductionAreaHighlight.UpdateSquareOwnersCache(owners);

        var selfPlayer = Singletons.players.SelfPlayer;

        // All vertical lines, connectors, corners and terminals are destroyed and rebuilt;
        // horizontal lines are not destroyed but reused per column.
        foreach (var kvp in frontLinesVertical)
        {
            UnityEngine.Object.Destroy(kvp.Value.gameObject);
        }
        frontLinesVertical.Clear();

        foreach (var kvp in frontLineConnectors)
        {
            UnityEngine.Object.Destroy(kvp.Value.gameObject);
        }
        frontLineConnectors.Clear();

        foreach (var kvp in frontLineCorners)
        {
            UnityEngine.Object.Destroy(kvp.Value.gameObject);
        }
        frontLineCorners.Clear();

        foreach (var kvp in frontLineTerminals)
        {
            UnityEngine.Object.Destroy(kvp.Value.gameObject);
        }
        frontLineTerminals.Clear();

        var horizontalLoc2 = new Dictionary<Square.SquareLoc, GameObject>();
        // Both loops run one past the last index so every cell boundary is visited: at (i, j) the
        // square is compared with its left (i - 1, j) and lower (i, j - 1) neighbors, and
        // off-board lookups give null, so the outer edges never get a line.
        for (int i = 0; i <= Width; i++)
        {
            for (int j = 0; j <= Height; j++)
            {
                var loc = new Square.SquareLoc(i, j);
                var right = GetNormalSquare(loc);
                Player rOw = null;
                if (right != null)
                {
                    rOw = owners.Owners[right.location];
                }
                var left = GetNormalSquare(i - 1, j);
                Player lOw = null;
                if (left != null)
                {
                    lOw = owners.Owners[left.location];
                }
                // Different owners on the two sides give a vertical line halfway between the
                // squares, keyed by the right square's location.
                if (right != null && left != null && rOw != lOw)
                {
                    var r = right.transform.position;
                    var l = left.transform.position;
                    DrawFrontLineVertical(loc, Vector3.Lerp(l, r, 0.5F));
                }

                var bot = GetNormalSquare(i, j - 1);
                Player bOw = null;
                if (bot != null)
                {
                    bOw = owners.Owners[bot.location];
                }
                if (right != null && bot != null && rOw != bOw)
                {
                    var r = right.transform.position;
                    var b = bot.transform.position;
                    // Different owners below and above give a horizontal line keyed by the upper
                    // square; since each column has one horizontal object, a column with several
                    // owner changes ends with it at the highest j found.
                    horizontalLoc2.Add(loc, DrawFrontLineHorizontal(loc.x, Vector3.Lerp(b, r, 0.5F), owners));
                }
            }
        }

        // Horizontal segments in the same row and neighboring columns are joined with a pattern 1
        // connector; the next loop joins vertical segments stacked in one column with pattern 2.
        foreach (var kvp in horizontalLoc2)
        {
            foreach (var kvp2 in horizontalLoc2)
            {
                if (kvp.Key.y == kvp2.Key.y
                    && kvp.Key.x == kvp2.Key.x - 1)
                {
                    DrawFrontLineConnector(kvp.Key, kvp2.Key, kvp.Value, kvp2.Value, 1);
                }
            }
        }
        foreach (var kvp in frontLinesVertical)
        {
            foreach (var kvp2 in frontLinesVertical)
            {
                if (kvp.Key.x == kvp2.Key.x
                    && kvp.Key.y == kvp2.Key.y - 1)
                {
                    DrawFrontLineConnector(kvp.Key, kvp2.Key, kvp.Value, kvp2.Value, 2);
                }
            }
        }
        // A horizontal segment in the first or last column gets a terminal marker at that side of
        // the board.
        foreach (var kvp in horizontalLoc2)
        {
            if (kvp.Key.x == 0)
            {
                var marker = DrawFrontLineTerminal(kvp.Key, kvp.Value, true);
            }
            else if (kvp.Key.x == Width - 1)
            {
                var marker = DrawFrontLineTerminal(kvp.Key, kvp.Value, false);
            }
        }
        // A corner is placed wherever a vertical segment touches a horizontal one; the pattern,
        // from 1 to 4, records which of the four relative placements matched and sets the corner's
        // rotation.
        foreach (var kvp in frontLinesVertical)
        {
            foreach (var kvp2 in horizontalLoc2)
            {
                int pattern = -1;
                if (kvp.Key.x == kvp2.Key.x + 1 && kvp.Key.y == kvp2.Key.y - 1)
                {
                    // 左上
                    pattern = 1;
                }
                else if (kvp.Key.x == kvp2.Key.x + 1 && kvp.Key.y == kvp2.Key.y)
                {
                    // 左下
                    pattern = 2;
                }
                else if (kvp.Key.x == kvp2.Key.x && kvp.Key.y == kvp2.Key.y)
                {
                    // 右下
                    pattern = 3;
                }
                else if (kvp.Key.x == kvp2.Key.x && kvp.Key.y == kvp2.Key.y - 1)
                {
                    // 右上
                    pattern = 4;
                }
                if (pattern != -1)
                {
                    DrawFrontLineCorner(kvp2.Key, kvp.Key, kvp2.Value, kvp.Value, pattern);
                }
            }
        }
    }

    GameObject DrawFrontLineHorizontal(int x, Vector3 position, FieldSquareOwnerships owners)
    {
        GameObject obj;
        // Created and parented once per column, then only moved to the new position.
        if (!frontLinesHorizontal.TryGetValue(x, out obj))
        {
            obj = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.FrontLineHorizontal();
            
            obj.transform.parent = squareContainer.transform;
            obj.transform.localRotation = Quaternion.identity;

            frontLinesHorizontal[x] = obj;
        }
        obj.transform.position = position;
        return obj;
    }

    GameObject DrawFrontLineVertical(Square.SquareLoc loc, Vector3 position)
    {
        var obj = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.FrontLineVertical();
        // Add throws if a vertical line already exists at loc; FieldWallsRedraw empties this map
        // first and visits each location once.
        frontLinesVertical.Add(loc, obj);
        obj.transform.parent = squareContainer.transform;
        obj.transform.position = position;
        obj.transform.localRotation = Quaternion.identity;
        return obj;
    }

    GameObject DrawFrontLineConnector(Square.SquareLoc firstLoc, Square.SquareLoc secondLoc, GameObject first, GameObject second, int pattern)
    {
        var obj = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.FrontLineConnector();
        frontLineConnectors.Add(Tuple.Create(firstLoc, secondLoc), obj);
        obj.transform.parent = squareContainer.transform;
        // Placed midway between the two segments; pattern 1 keeps the default rotation and pattern
        // 2 turns it 90 degrees.
        obj.transform.position = Vector3.Lerp(first.transform.position, second.transform.position, 0.5F);
        switch (pattern)
        {
            case 1://ン
                obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
                break;
            case 2://L
                obj.transform.localRotation = Quaternion.Euler(0, 90, 0);
                break;
        }

        return obj;
    }

    GameObject DrawFrontLineCorner(Square.SquareLoc horizontalLoc, Square.SquareLoc verticalLoc, GameObject horizontal, GameObject vertical, int pattern)
    {
        var obj = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.FrontLineCorner();
        frontLineCorners.Add(Tuple.Create(horizontalLoc, verticalLoc), obj);
        obj.transform.parent = squareContainer.transform;
        // Takes x and y from the vertical segment and z from the horizontal one, which is where
        // the two lines cross.
        obj.transform.position = new Vector3(vertical.transform.position.x, vertical.transform.position.y, horizontal.transform.position.z);
        switch (pattern)
        {
            case 1://T
                obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
                break;
            case 2://⊥
                obj.transform.localRotation = Quaternion.Euler(0, 90, 0);
                break;
            case 3://⊢
                obj.transform.localRotation = Quaternion.Euler(0, 180, 0);
                break;
            case 4://⊤
                obj.transform.localRotation = Quaternion.Euler(0, 270, 0);
                break;
        }
        return obj;
    }

    GameObject DrawFrontLineTerminal(Square.SquareLoc horizontalLoc, GameObject horizontal, bool isLeft)
    {
        var obj = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.FrontLineTerminal();
        frontLineTerminals.Add(Tuple.Create(horizontalLoc, isLeft), obj);
        obj.transform.SetParent(squareContainer.transform);
        obj.transform.position = horizontal.transform.position;
        // Shifted half a square along x: the left terminal by -offset and turned 180 degrees, the
        // right one by +offset; offset is negated when the self player is not on the left.
        float offset = Square.Width(Singletons) / 2;
        if (!Singletons.players.SelfIsLeft)
        {
            offset = -offset;
        }
        

        if (isLeft)
        {
            obj.transform.AddPosX(-offset);
            obj.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            obj.transform.AddPosX(offset);
            obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        return obj;
    }

    public FieldSquareOwnerships GetCurrentSquareOwnerships()
    {
        // Each call builds a new copy.
        return FieldSquareOwnerships.Create(this);
    }
    public Vector3 GetMousePositionOnField()
    {
        Camera cam = Camera.main;
        return GetMousePositionOnField(cam);
    }

    public Vector3 GetMousePositionOnField(Camera camera)
    {
        // Casts a camera ray through the first touch point from TouchUtil and intersects it with
        // the field plane.
        Ray ray = camera.ScreenPointToRay(TouchUtil.GetFirstTouch().Value);
        return GetPositionOnField(ray);
    }

    public Vector3 GetPositionOnField(Vector3 origin, Vector3 direction)
    {
        return GetPositionOnField(new Ray(origin, direction));
    }

    public Vector3 GetPositionOnField(Ray ray)
    {
        float margin;
        // Uses the plane set by InitVisual's block; before that block runs, plane holds the
        // struct's default value.
        plane.Raycast(ray, out margin);
        return ray.GetPoint(margin);
    }

    /// <summary>
    /// Push power per player, created in InitLogical with the self and opponent players at 0 and
    /// remapped to cloned players by UpdateLogicalCloneReferences.
    /// </summary>
    Dictionary<Player, int> frontPushPowers;

    public int GetFrontPushPower(Player pusher)
    {
        return frontPushPowers[pusher];
    }

    public AnimationBlockLibrary.AnimationBlock SetFrontPushPower(Player player, int power)
    {
        // The logical value changes at once; the returned block only updates the self or opponent
        // counter on screen, and the caller must execute it for that.
        frontPushPowers[player] = power;
        return new AnimationBlockLibrary.SingleAnimation(() =>
        {
            if (player.IsSelf)
            {
                this.Singletons.pushPowerCounter.SetSelfNumber(power).Execute(null);
            }
            else
            {
                this.Singletons.pushPowerCounter.SetOpponentNumber(power).Execute(null);
            }
        });
    }

    public AnimationBlockLibrary.AnimationBlock AddFrontPushPower(Player pusher, int power)
    {
        // Builds on the current logical value, so two calls before playback add up: adding 2 then
        // 3 from 0 gives 5, with blocks showing 2 and then 5.
        return SetFrontPushPower(pusher, GetFrontPushPower(pusher) + power);
    }

    public AnimationBlockLibrary.AnimationBlock ResetFrontPushPower()
    {
        // Keys are copied first so values are written while looping over the copy, not over the
        // dictionary itself.
        var frontPushPowerKeys = new HashSet<Player>(frontPushPowers.Keys);
        foreach (var player in frontPushPowerKeys)
        {
            frontPushPowers[player] = 0;
        }
        return new AnimationBlockLibrary.SingleAnimation(() =>
        {
            // The on-screen counter is reset only when a battle GUI is present.
            if (this.Singletons.battleGUI != null)
            {
                this.Singletons.pushPowerCounter.Reset();
            }
        });
    }

    /// <remarks>
    /// <para>プレイヤーから見て<paramref name="x"/>行において，最前の以外のユニットはext. ext-1. ext-2.. のように参照される．
    /// ただし，盤面に相手のボーダーラインまで味方が侵入している場合は，相手側から数えて最も近い味方が1として参照され，その前は2として，以下は同様となる．
    /// 貫通する前列がない場合は，int.MinValueが返る．</para>
    /// </remarks>
    public int ColFront(int x, Player player)
    {
        // Uses a fresh copy of the current owners.
        return ColFront(GetCurrentSquareOwnerships(), x, player);
    }

    /// <remarks>
    /// <para>プレイヤーから見て<paramref name="x"/>行において，最前の以外のユニットはext. ext-1. ext-2.. のように参照される．
    /// ただし，盤面に相手のボーダーラインまで味方が侵入している場合は，相手側から数えて最も近い味方が1として参照され，その前は2として，以下は同様となる．
    /// 貫通する前列がない場合は，int.MinValueが返る．</para>
    /// </remarks>
    public int ColFront(FieldSquareOwnerships owners, int x, Player player)
    {
        int y;
        // Walks from the player's home edge toward the opponent while the column stays owned and
        // returns the last owned row. With Height 8, a left player owning rows 0 to 4 gets 4 and a
        // right player owning rows 5 to 7 gets 5; owning the whole column gives Height - 1 or 0.
        if (this.Singletons.players.LeftPlayer == player)
        {
            y = 0;
            if (owners.Owners[new Square.SquareLoc(x, y)] != player)
            {
                return int.MinValue;
            }
            for (; y < this.Height; y++)
            {
                if (owners.Owners[new Square.SquareLoc(x, y)] != player)
                {
                    break;
                }
            }
            y--;
        }
        else
        {
            y = this.Height - 1;
            if (owners.Owners[new Square.SquareLoc(x, y)] != player)
            {
                return int.MinValue;
            }
            for (; y >= 0; y--)
            {
                if (owners.Owners[new Square.SquareLoc(x, y)] != player)
                {
                    break;
                }
            }
            y++;
        }
        return y;
    }

    public int GetPossiblePushAmount(int col, Player pusher)
    {
        int numKillable = 0;
        int numOwnableSq = 0;
        // Starts at the opponent's front row in this column and walks toward the opponent's home
        // edge, counting squares whose owner can change and units that are killed or not captains;
        // the smaller count is returned, and int.MinValue from ColFront gives 0.
        int targetSqY = ColFront(col, pusher.OtherPlayer);
        while (targetSqY >= 0 && targetSqY <= this.Height - 1)
        {
            var targetSq = this.GetNormalSquare(col, targetSqY);
            if (targetSq.OwnerCanBeChanged)
            {
                numOwnableSq++;
            }
            // Example: with Height 8 and the right player owning rows 5 to 7, a left pusher visits
            // rows 5, 6 and 7; if all three can change owner and row 7 holds a live captain, the
            // result is min(2, 3) = 2.
            if (targetSq.unit.HasBeenKilled || !targetSq.unit.IsCaptainUnit)
            {
                numKillable++;
            }

            // Rows advance toward the opponent's home edge: upward when the left player pushes,
            // downward otherwise.
            if (pusher == Singletons.players.LeftPlayer)
            {
                targetSqY = targetSqY + 1;
            }
            else
            {
                targetSqY = targetSqY - 1;
            }
        }
        return Mathf.Min(numKillable, numOwnableSq);
    }
}
}
