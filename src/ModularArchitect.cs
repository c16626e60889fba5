/*
 * Builds a level from a LevelGridData grid by instantiating prefabs from one chosen ModularSet
 * under this object, in edit mode as well as play. BuildStructure clears the previous children and
 * hands each active cell to ProcessCell, which sends stair cells to ProcessStairMirror and all
 * others to ProcessFloorNormal. Both decide walls and corners by asking HasSolid about
 * neighbouring cells, and place pieces through SpawnSmart or SpawnManual. Pieces are grouped under
 * Tier_n/Category children that GetSubGroup finds or creates and caches in _groups, a cache
 * BuildStructure empties on every rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ModularArchitect : MonoBehaviour
{
    public LevelGridData levelData;
    /// <summary>
    /// tileSize spaces cells horizontally in local units: with the default 2, cell (3, 2) sits at x
    /// 6, z 4.
    /// </summary>
    [Header("Métricas")]
    public float tileSize = 2f;
    /// <summary>
    /// Vertical step per tier: with the default 0.5, a tier 4 cell sits at y 2.
    /// </summary>
    public float tierHeight = 0.5f;
    /// <summary>
    /// Height above a cell's floor at which ceilings and stair ceilings are placed.
    /// </summary>
    public float roomHeight = 3f;

    /// <summary>
    /// One interchangeable kit of prefabs, each with its own rotation or offset correction; any
    /// prefab left empty is skipped by both spawners.
    /// </summary>
    [System.Serializable]
    public struct ModularSet
    {
        public string setName;
        
        [Header("--- SUELO NORMAL ---")]
        public GameObject floor;
        public Vector3 floorRot;
        public GameObject ceiling;
        public Vector3 ceilingRot;

        [Header("--- SISTEMA ESCALERAS (MODO ESPEJO) ---")]
        [Tooltip("Modelo de la Rampa")]
        public GameObject stairPrefab;
        public Vector3 stairPrefabRot;
        
        [Tooltip("Techo de escalera (Solo va en el centro)")]
        public GameObject stairCeiling;
        public Vector3 stairCeilingRot;

        [Tooltip("Pared TRIANGULAR lateral")]
        public GameObject stairWall;
        
        [Header("CALIBRACIÓN PARED ESCALERA")]
        [Tooltip("Rota esto pensando SOLO en la pared IZQUIERDA")]
        public Vector3 stairWallRot;
        [Tooltip("Posiciona esto pensando SOLO en la pared IZQUIERDA (X negativo)")]
        public Vector3 stairWallPosCorrection;

        [Header("--- MUROS ---")]
        public GameObject wallStraight;
        /// <summary>
        /// Wall corrections are applied in the side's frame: SpawnSmart rotates the offset by the
        /// side angle (0 north, 90 east, 180 south, 270 west) before placing it.
        /// </summary>
        public Vector3 wallRot;
        public Vector3 wallPosCorrection;

        [Header("--- ESQUINAS ---")]
        public GameObject cornerOut;
        /// <summary>
        /// Rotation correction used for the cornerOut prefab.
        /// </summary>
        public Vector3 columnRot;
        public GameObject cornerIn;
        public Vector3 cornerInRot;
    }

    public List<ModularSet> modules;
    /// <summary>
    /// Clamped on each build, so a value of 5 with three sets uses the last set and a negative
    /// value uses the first.
    /// </summary>
    public int currentModuleIndex = 0;
    
    /// <summary>
    /// Maps "Tier_n/Category" keys to group transforms so repeated lookups skip the hierarchy
    /// search.
    /// </summary>
    private Dictionary<string, Transform> _groups = new Dictionary<string, Transform>();

    [ContextMenu("Construir Estructura")]
    public void BuildStructure()
    {
        // Building stops early without data, without sets, or when the cells array is shorter than
        // width × height, since cells are read by flat index without checks.
        if (!levelData || modules.Count == 0 || levelData.cells == null || levelData.cells.Length < levelData.width * levelData.height) return;

        // Children are collected first because destroying them while enumerating the transform
        // would change the collection being walked.
        List<GameObject> toDestroy = new List<GameObject>();
        foreach (Transform child in transform) toDestroy.Add(child.gameObject);
        // Removal happens at once so that GetSubGroup's transform.Find cannot return an old group
        // that is only scheduled for deletion.
        toDestroy.ForEach(child => DestroyImmediate(child));

        // Cached entries point at groups just destroyed, so the cache is emptied before any
        // lookup.
        _groups.Clear();
        ModularSet currentSet = modules[Mathf.Clamp(currentModuleIndex, 0, modules.Count - 1)];

        for (int x = 0; x < levelData.width; x++)
        {
            for (int y = 0; y < levelData.height; y++)
            {
                // Same row-major layout as LevelGridData: on a 10-wide grid, cell (3, 2) is index
                // 23.
                int idx = x + y * levelData.width;
                LevelGridData.GridCell cell = levelData.cells[idx];
                if (!cell.isActive) continue;

                ProcessCell(x, y, cell, currentSet);
            }
        }
    }

    private void ProcessCell(int x, int y, LevelGridData.GridCell cell, ModularSet set)
    {
        // Tier maps to height and the grid's y to world Z: cell (3, 2) at tier 2 with default
        // metrics lands at (6, 1, 4) before the object's transform is applied.
        float height = cell.tier * tierHeight;
        Vector3 pos = new Vector3(x * tileSize, height, y * tileSize);
        // Requested for every active cell, so each tier in use gets a Stairs group even when it
        // holds no stairs.
        Transform stairParent = GetSubGroup(cell.tier, "Stairs");

        if (cell.isStair)
        {
            // --- ESCALERAS ESPEJO ---
            ProcessStairMirror(x, y, cell, set, pos, stairParent);
        }
        else
        {
            // --- SUELOS NORMALES ---
            ProcessFloorNormal(x, y, cell, set, pos);
        }
    }

    private void ProcessStairMirror(int x, int y, LevelGridData.GridCell cell, ModularSet set, Vector3 pos, Transform parent)
    {
        // The facing turns the ramp, its ceiling and both side walls by the same multiple of 90
        // degrees.
        int dir = cell.rotationIndex;
        float angle = dir * 90f;

        // 1. SPAWN CENTRAL
        SpawnSmart(set.stairPrefab, pos, angle, set.stairPrefabRot, Vector3.zero, parent);

        if (set.stairCeiling)
        {
            Transform catCeil = GetSubGroup(cell.tier, "Ceilings");
            SpawnSmart(set.stairCeiling, pos + Vector3.up * roomHeight, angle, set.stairCeilingRot, Vector3.zero, catCeil);
        }

        // 2. LÓGICA DE PAREDES INDEPENDIENTES
        // -1 = Izquierda, 1 = Derecha
        
        bool openLeft = IsRelativeSideOpen(x, y, dir, -1, cell.tier);
        // Each side is tested on its own, so a ramp against a solid neighbour on one side gets a
        // single wall.
        bool openRight = IsRelativeSideOpen(x, y, dir, 1, cell.tier);

        // --- PARED IZQUIERDA ---
        if (openLeft)
        {
            // Spawn normal (siempre a la izquierda)
            SpawnSmart(set.stairWall, pos, angle, set.stairWallRot, set.stairWallPosCorrection, parent);
        }

        // --- PARED DERECHA ---
        if (openRight)
        {
            // ESPEJO: Usamos los mismos valores de correción rotados 180 grados en Y y siempre Z
            
            // Invertimos la posición original para mover el objeto al otro lado
            Vector3 mirroredPosOffset = new Vector3(
                -set.stairWallPosCorrection.x, // X Invertida (va al otro lado)
                set.stairWallPosCorrection.y,  // Y Igual
                set.stairWallPosCorrection.z   // Z Igual (SIEMPRE)
            );

            // Rotación 3D extra para ponerlo de espaldas (aplicando también z)
            Vector3 mirroredExtraRot = set.stairWallRot + new Vector3(0, 180, 0);

            // Spawn Espejo
            SpawnSmart(set.stairWall, pos, angle, mirroredExtraRot, mirroredPosOffset, parent);
        }
    }

    private void ProcessFloorNormal(int x, int y, LevelGridData.GridCell cell, ModularSet set, Vector3 pos)
    {
        Transform catFloor = GetSubGroup(cell.tier, "Floors");
        Transform catCeil = GetSubGroup(cell.tier, "Ceilings");
        Transform catWalls = GetSubGroup(cell.tier, "Walls");
        Transform catCorners = GetSubGroup(cell.tier, "Corners");

        // A side is open when the neighbour is outside the grid, inactive, or on a lower tier; a
        // higher neighbour counts as solid.
        bool openNorth = !HasSolid(x, y + 1, cell.tier);
        bool openSouth = !HasSolid(x, y - 1, cell.tier);
        bool openEast = !HasSolid(x + 1, y, cell.tier);
        bool openWest = !HasSolid(x - 1, y, cell.tier);
        // Any open side makes the cell an edge cell.
        bool isEdge = openNorth || openSouth || openEast || openWest;

        // Every non-stair cell gets a floor, edge or not.
        if (set.floor) SpawnManual(set.floor, pos, set.floorRot, catFloor);
        
        // Only checked for interior cells: an open diagonal marks a cell touching a notch in the
        // outline.
        bool hasDiagonal = !isEdge && (
            !HasSolid(x + 1, y + 1, cell.tier) || 
            !HasSolid(x + 1, y - 1, cell.tier) ||
            !HasSolid(x - 1, y - 1, cell.tier) || 
            !HasSolid(x - 1, y + 1, cell.tier)
        );

        // Ceilings go only on cells whose eight neighbours are all solid, so edge and notch cells
        // stay without a ceiling.
        if (set.ceiling && !isEdge && !hasDiagonal)
        {
            SpawnManual(set.ceiling, pos + Vector3.up * roomHeight, set.ceilingRot, catCeil);
        }
        
        // These flags record which sides an outer corner already covers so no straight wall is
        // doubled on them.
        bool cornerOnNorth = false; bool cornerOnWest = false; bool cornerOnSouth = false; bool cornerOnEast = false;

        // An outer corner goes where two neighbouring sides are open, rotated 0 for north-east, 90
        // east-south, 180 south-west and 270 west-north; a cell open on three sides gets two
        // corners.
        if (openNorth && openEast) 
        {
            SpawnSmart(set.cornerOut, pos, 0, set.columnRot, Vector3.zero, catCorners);
            cornerOnNorth = true; cornerOnEast = true;
        }
        if (openEast && openSouth) 
        {
            SpawnSmart(set.cornerOut, pos, 90, set.columnRot, Vector3.zero, catCorners); 
            cornerOnEast = true; cornerOnSouth = true;
        }
        if (openSouth && openWest) 
        {
            SpawnSmart(set.cornerOut, pos, 180, set.columnRot, Vector3.zero, catCorners);
            cornerOnSouth = true; cornerOnWest = true;
        }
        if (openWest && openNorth) 
        {
            SpawnSmart(set.cornerOut, pos, 270, set.columnRot, Vector3.zero, catCorners);
            cornerOnWest = true; cornerOnNorth = true;
        }

        // Straight walls fill only open sides not taken by a corner: a cell open only north and
        // south gets two walls and no corner.
        if (openNorth && !cornerOnNorth) SpawnSmart(set.wallStraight, pos, 0, set.wallRot, set.wallPosCorrection, catWalls);
        if (openEast && !cornerOnEast) SpawnSmart(set.wallStraight, pos, 90, set.wallRot, set.wallPosCorrection, catWalls);
        if (openSouth && !cornerOnSouth) SpawnSmart(set.wallStraight, pos, 180, set.wallRot, set.wallPosCorrection, catWalls);
        if (openWest && !cornerOnWest) SpawnSmart(set.wallStraight, pos, 270, set.wallRot, set.wallPosCorrection, catWalls);
        
        // Inner corners are tried only when the cell has no outer corner.
        if (!cornerOnNorth && !cornerOnEast && !cornerOnSouth && !cornerOnWest)
        {
            // An inner corner needs two closed sides with the diagonal between them open; a cell
            // open only to the north with the south-east diagonal empty gets one at 90.
            if (!openNorth && !openEast && !HasSolid(x + 1, y + 1, cell.tier)) SpawnSmart(set.cornerIn, pos, 0, set.cornerInRot, Vector3.zero, catCorners);
            if (!openEast && !openSouth && !HasSolid(x + 1, y - 1, cell.tier)) SpawnSmart(set.cornerIn, pos, 90, set.cornerInRot, Vector3.zero, catCorners);
            if (!openSouth && !openWest && !HasSolid(x - 1, y - 1, cell.tier)) SpawnSmart(set.cornerIn, pos, 180, set.cornerInRot, Vector3.zero, catCorners);
            if (!openWest && !openNorth && !HasSolid(x - 1, y + 1, cell.tier)) SpawnSmart(set.cornerIn, pos, 270, set.cornerInRot, Vector3.zero, catCorners);
        }
    }

    // --- HELPERS MEJORADOS ---

    bool IsRelativeSideOpen(int x, int y, int stairDir, int sideOffset, int tier)
    {
        // Calcula la dirección absoluta del lado (normal o espejo)
        int targetRelDir = stairDir + sideOffset;
        // With rotationIndex within 0..3 one wrap suffices: facing 0 with side -1 gives 3 (west),
        // facing 3 with side 1 gives 0 (north).
        if (targetRelDir < 0) targetRelDir += 4;
        if (targetRelDir > 3) targetRelDir -= 4;

        // Directions match ProcessFloorNormal: 0 is +y (north), 1 is +x, 2 is -y, 3 is -x.
        int dx = 0, dy = 0;
        if (targetRelDir == 0) dy = 1;
        else if (targetRelDir == 1) dx = 1;
        else if (targetRelDir == 2) dy = -1;
        else if (targetRelDir == 3) dx = -1;

        // Si NO hay suelo solido al lado -> Está libre -> Hay que construir pared
        return !HasSolid(x + dx, y + dy, tier);
    }

    // Spawner simple para suelos (no rota las paredes respecto al mundo)
    void SpawnManual(GameObject prefab, Vector3 localPos, Vector3 manualRot, Transform parent)
    {
        if (!prefab) return;
        // The piece takes the object's rotation plus its manual correction and ignores any cell
        // facing.
        Quaternion finalRot = transform.rotation * Quaternion.Euler(manualRot);
        Instantiate(prefab, transform.TransformPoint(localPos), finalRot, parent);
    }

    // Spawner inteligente (respeta la rotación lógica de la celda + corrección offset)
    void SpawnSmart(GameObject prefab, Vector3 localPos, float logicAngle, Vector3 rotCorrection, Vector3 posOffset, Transform parent)
    {
        if (!prefab) return;
        
        // Rotación base de la celda (ej: 90 grados si gira a la derecha)
        Quaternion logicRot = Quaternion.Euler(0, logicAngle, 0);
        
        // Rotación final física (Parent * Logica * Correccion)
        Quaternion finalRot = transform.rotation * logicRot * Quaternion.Euler(rotCorrection);
        
        // Posición final (Rotamos el offset correctivo según la dirección de la celda)
        // Esto es vital para que si gire, la corrección actue correctamente
        Vector3 finalPosRel = logicRot * posOffset; 
        
        // The offset is turned by the cell angle before being added, so at angle 90 an offset of
        // (-1, 0, 0) becomes (0, 0, 1) and stays on the same side of the piece.
        Instantiate(prefab, transform.TransformPoint(localPos + finalPosRel), finalRot, parent);
    }

    bool HasSolid(int x, int y, int tier)
    {
        // Out-of-grid positions count as empty, so cells on the border always get walls facing
        // outward.
        if (x < 0 || y < 0 || x >= levelData.width || y >= levelData.height) return false;
        LevelGridData.GridCell n = levelData.cells[x + y * levelData.width];
        // Solid means active at the same tier or higher: asked at tier 2, a tier 3 neighbour is
        // solid and a tier 1 neighbour is open.
        return n.isActive && !(n.tier < tier);
    }

    Transform GetSubGroup(int tier, string category)
    {
        // Groups are keyed by tier and category, e.g. "Tier_2/Floors", giving the hierarchy Tier_2
        // → Floors under this object.
        string tierName = $"Tier_{tier}";
        string key = tierName + "/" + category;
        
        // Cache check
        if (_groups.ContainsKey(key) && _groups[key] != null) return _groups[key];

        // On a cache miss, existing children are reused by name before new ones are created at
        // zero local offset.
        Transform tierGroup = transform.Find(tierName);
        if (!tierGroup) {
            GameObject obj = new GameObject(tierName);
            obj.transform.SetParent(transform);
            obj.transform.localPosition = Vector3.zero;
            tierGroup = obj.transform;
        }

        Transform catGroup = tierGroup.Find(category);
        if (!catGroup) {
            GameObject obj = new GameObject(category);
            obj.transform.SetParent(tierGroup);
            obj.transform.localPosition = Vector3.zero;
            catGroup = obj.transform;
        }

        // The found or created group is cached under its key for later cells.
        _groups[key] = catGroup;
        return catGroup;
    }
}
