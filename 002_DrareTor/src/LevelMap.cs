/*
 * LevelMap builds a minimap with one pixel per tile cell, plus a same-sized shadow layer that is
 * uncovered as the player explores. On its first enable it finds tilemaps by tag if none is
 * assigned. GenerateMapNow then paints mapTexture and fills ShadowMapTexture with ShadowMapColor,
 * and both textures are shown as UI sprites. Each frame, Update turns the explorer's position into
 * a cell, and on a cell change ClearShadowMapRealtime marks a rectangle of ShadowMapBoolMatrix.
 * The texture itself changes only when ApplyShadowMapCleaning writes transparent pixels for the
 * marked cells, as PausePanel does when it opens.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class LevelMap : MonoBehaviour
{
    [Tooltip("É o tilemap do middle ground, ele dá as dimensões do mapa, enquanto a lista OtherTilemaps se funde no mapa gerado")]
    public Tilemap MainTilemap;
    [Tooltip("São os tilemaps adicionais, além do middle, eles podem ser os oneways por exemplo.")]
    public Tilemap[] OtherTilemaps;
    public Image MapImageUI;
    public Image ShadowOverMapUI;

    public Color AirColor;
    public Color BlockColor;
    public Color ShadowMapColor;


    public Transform Explorer;
    public Vector2Int ViewSpaceSize;

    public bool GenerateMap;
    [ReadOnlyInPlayMode]
    public Vector2Int CameraLastPosition;
    [ReadOnlyInPlayMode]
    public Vector2Int FirstTilemapCellPosition;
    [ReadOnlyInPlayMode]
    public Texture2D mapTexture;
    [ReadOnlyInPlayMode]
    public Texture2D ShadowMapTexture;
    [ReadOnlyInPlayMode]
    public bool[,] ShadowMapBoolMatrix;

    /// <summary>
    /// This flag makes later enables skip regeneration, which would otherwise rebuild the shadow
    /// texture and wipe the explored cells.
    /// </summary>
    private bool mapAlreadyIsGenerated;

    private void OnEnable()
    {
        if (MainTilemap == null)
        {
            //procura por tilemap taguiado como MainGrid e se estiver, converta em Main, caso contrário:

            GameObject mainGrid = GameObject.FindGameObjectWithTag("MainGrid");
            if (mainGrid != null)
            {
                MainTilemap = mainGrid.GetComponent<Tilemap>();
            }
            //Procura por todos os objetos tagiados como Grids e se tiver encontrado algo, capte os seguintes componentes tipo tilemap e entregue como OtherTilemaps
            GameObject[] Grids = GameObject.FindGameObjectsWithTag("Grids");
            // When no object has the tag the array is empty, so OtherTilemaps ends empty and only
            // the main tilemap is sampled.
            if (Grids != null)
            {
                OtherTilemaps = new Tilemap[Grids.Length];
                for (int x = 0; x < OtherTilemaps.Length; x++)
                {
                    OtherTilemaps[x] = Grids[x].GetComponent<Tilemap>();
                }
            }

            //Se todavia não existem tilemaps, apenas retorne:
            if (MainTilemap == null)
            {
                Debug.Log("O MAPA NÃO FOI GERADO PORQUE NÃO FOI ENCONTRADO UM TILEMAP TAGUEADO COMO MainGrid. Tagueie o grid principal como ´MainGrid´ (middleGround) e os demais tile como `Grids`");
                // The map object switches itself off so it stays inactive without a main tilemap.
                gameObject.SetActive(false);
                return;
            }
        }

        if (!mapAlreadyIsGenerated)
        {
                GenerateMapNow();
                // The matrix is allocated after GenerateMapNow because its size comes from
                // ShadowMapTexture.
                ShadowMapBoolMatrix = new bool[ShadowMapTexture.width, ShadowMapTexture.height];
                mapAlreadyIsGenerated = true;
        }
        // Each enable sets Explorer to the GameManager player, replacing any inspector value.
        Explorer = DrareTor.GameManager.instance.Player.transform;
    }

    private void Update()
    {
        if (MainTilemap == null) { return; }
        //quando o jogador sair da posição já percorrida/tocada pela câmera, apague o shadowMap na nova região.
        Vector3 pos = Explorer.position - MainTilemap.transform.position;
        // Example: with the explorer at (10.6, 4.2) relative to the tilemap and cell size 0.5, the
        // cell becomes (21.2, 8.4) and truncates to (21, 8); the int cast rounds toward zero, so
        // -0.4 and 0.4 both give 0.
        pos.x /= MainTilemap.cellSize.x;
        pos.y /= MainTilemap.cellSize.y;

        Vector2Int a = new Vector2Int((int)pos.x, (int)pos.y);
        if (a != CameraLastPosition)
        {
            // Clears around the new cell, so CameraLastPosition is updated before this call.
            CameraLastPosition = a;
            ClearShadowMapRealtime();
        }
    }

    /// <summary>
    /// Marks a ViewSpaceSize rectangle centred on the explorer's cell as explored; with size 10x6 at
    /// cell (20,8) it marks x 15..24 and y 5..10.
    /// </summary>
    private void ClearShadowMapRealtime()
    {
        //clear the shadow map

        Vector2Int id = CameraLastPosition;
        // Subtracting the first cell turns tilemap cell coordinates into matrix indices.
        id.x -= FirstTilemapCellPosition.x;
        id.y -= FirstTilemapCellPosition.y;

        // The finish values are computed from the clamped start, so near the left or bottom edge
        // the window shifts instead of shrinking. For example, id.x 2 with width 10 marks x 0..9.
        // If the start lies beyond the matrix, the loops do not run.
        int startx = Mathf.Clamp(id.x - ViewSpaceSize.x / 2, 0, 999999);
        int finishx = Mathf.Clamp(startx + ViewSpaceSize.x, -99999, ShadowMapBoolMatrix.GetLength(0));
        int starty = Mathf.Clamp(id.y - ViewSpaceSize.y / 2, 0, 999999);
        int finishy = Mathf.Clamp(starty + ViewSpaceSize.y, -99999, ShadowMapBoolMatrix.GetLength(1));

        for (int y = starty; y < finishy; y++)
        {
            for (int x = startx; x < finishx; x++)
            {
                ShadowMapBoolMatrix[x, y] = true;
            }
        }
    }

    public void ApplyShadowMapCleaning()
    {
        // Before generation there is neither a texture nor a matrix to work on.
        if (!mapAlreadyIsGenerated) { return; }
        // A default Color is all zeros, fully transparent, which lets the map beneath show
        // through.
        Color air = new Color();

        int width = ShadowMapTexture.width;
        int height = ShadowMapTexture.height;

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (ShadowMapBoolMatrix[x, y])
                {
                    ShadowMapTexture.SetPixel(x, y, air);
                }
            }
        }
        // One Apply after all SetPixel calls uploads the texture once.
        ShadowMapTexture.Apply();
    }

    private void GenerateMapNow()
    {
        // The bounds are logged before CompressBounds, so they can be larger than the ones
        // actually used.
        print("Map generated: " + MainTilemap.cellBounds);
        //recolher as dimensões do mapa
        MainTilemap.CompressBounds();
        BoundsInt tilemapCellBounds = MainTilemap.cellBounds;

        //primeira posição em que existe tile
        FirstTilemapCellPosition = new Vector2Int(tilemapCellBounds.x, tilemapCellBounds.y);

        //criar a textura do mapa
        mapTexture = new Texture2D(tilemapCellBounds.size.x, tilemapCellBounds.size.y, TextureFormat.RGBA32, false);
        mapTexture.filterMode = FilterMode.Point;

        for (int y = 0; y < tilemapCellBounds.size.y; y++)
        {
            // Only cells inside the main tilemap's bounds are sampled, so tiles of other tilemaps
            // outside them are not drawn.
            for (int x = 0; x < tilemapCellBounds.size.x; x++)
            {
                bool tile = false;
                if (MainTilemap.GetTile(new Vector3Int(x + tilemapCellBounds.x, y + tilemapCellBounds.y, 0)) != null)
                {
                    tile = true;
                }
                else 
                {
                    //verifica também nas layers adicionais.
                    for(int k = 0; k < OtherTilemaps.Length; k++)
                    {
                        if (OtherTilemaps[k].GetTile(new Vector3Int(x + tilemapCellBounds.x, y + tilemapCellBounds.y, 0)) != null)
                        {
                            tile = true;
                        }
                    }
                }

                Color c = tile ? BlockColor : AirColor;
                mapTexture.SetPixel(x, y, c);
            }
        }

        mapTexture.Apply();
        // The pivot is the bottom-left corner, at 100 pixels per unit.
        MapImageUI.sprite = Sprite.Create(mapTexture, new Rect(0, 0, mapTexture.width, mapTexture.height), Vector2.zero, 100);

        ShadowMapTexture = new Texture2D(tilemapCellBounds.size.x, tilemapCellBounds.size.y, TextureFormat.RGBA32, false);
        ShadowMapTexture.filterMode = FilterMode.Point;

        for (int y = 0; y < tilemapCellBounds.size.y; y++)
        {
            for (int x = 0; x < tilemapCellBounds.size.x; x++)
            {
                ShadowMapTexture.SetPixel(x, y, ShadowMapColor);
            }
        }
        ShadowMapTexture.Apply();
        ShadowOverMapUI.sprite = Sprite.Create(ShadowMapTexture, new Rect(0, 0, ShadowMapTexture.width, ShadowMapTexture.height), Vector2.zero, 100);
    }


    /// <summary>
    /// This is an editor hook: ticking GenerateMap while the object is selected regenerates the map
    /// once, timed by PerformanceTest, and resets the flag.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (!GenerateMap) { return; }
        GenerateMap = false;
        PerformanceTest.TestMethod(GenerateMapNow);
    }
}
