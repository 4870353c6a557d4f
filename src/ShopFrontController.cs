/*
 * Builds the slot-0 save path under the application data folder, adding a per-account subfolder
 * when cloud storage is enabled. The file's first line is a key; the rest loses a leading copy of
 * that key, goes through the helper's SimpleEncryptDecrypt, and gets a leading brace if it lacks
 * one. A coroutine waits for game data, deserialises the text into a separate PlayerGlobals
 * object, sizes the walls, floor, fences and props from the first shop's level, applies that
 * shop's style names, then dresses the avatar with skin, hair and clothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Reads the first local save slot and draws the player's shop front and character from it; hidden
/// when no save exists, the save holds no shop yet, or loading fails.
/// </summary>
public class ShopFrontController : MonoBehaviour {
    private Transform _shopfront;
    private Transform _fixtures;
    private Transform _decoration;
    private tk2dSpriteAnimator _animator;
    private tk2dSprite _sprite;
    private tk2dSprite _hair;
    private tk2dSprite _clothing;
    //Walls
    private tk2dSlicedSprite _wallOutline;
    //Ground
    private tk2dTiledSprite _ground;
    private tk2dTiledSprite _topWall;
    private tk2dTiledSprite _floor;
    private tk2dTiledSprite _rightWall;
    private tk2dTiledSprite _leftWall;
    private tk2dTiledSprite _backWall;
    //Decoration
    private tk2dTiledSprite _carpet;
    private tk2dSprite _frontMat;
    private tk2dTiledSprite _rightFence;
    private tk2dTiledSprite _leftFence;
    private tk2dSprite _leftProp;
    private tk2dSprite _rightProp;
    private tk2dSprite _leftDoor;
    private tk2dSprite _rightDoor;
    //Hack string because of hair cut off :|
    private string _hackCloth;

    /// <summary>
    /// Child names must match the prefab; a missing child leaves a null that throws on its first
    /// use.
    /// </summary>
    private void Awake() {
        //Shopfront
        Transform t = transform;
        _shopfront = t.Find("Shopfront");
        _fixtures = t.Find("Fixtures");
        _decoration = t.Find("Decoration");
        //Avatar
        Transform avatar = transform.FindChild("SelfGraphic");
        _animator = avatar.GetComponent<tk2dSpriteAnimator>();
        _sprite = avatar.GetComponent<tk2dSprite>();
        _hair = avatar.FindChild("Hair").GetComponent<tk2dSprite>();
        _clothing = avatar.FindChild("Clothing").GetComponent<tk2dSprite>();
    }

    private void Start() {
        string saveFile;
        int steamId = HelperGlobals.Instance.GetSteamIdInt();
        string saveFolder = string.Format("{0}/SaveData/", Application.dataPath);
        if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount()) {
            saveFolder = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }
        // The path is dataPath + "/SaveData/_SaveFile_0", or with the account id folder inserted
        // before the file name when cloud storage is on.
        saveFile = string.Format("{0}{1}{2}", saveFolder, "_SaveFile_", 0);
        if (System.IO.File.Exists(saveFile)) {
            _LoadPartially(saveFile);
        } else {
            // With no save, the backdrop is hidden and never loads.
            gameObject.SetActive(false);
        }
    }

    private void _LoadPartially(string saveFile) {
        try {
            string jsonString = string.Empty;
            string key = string.Empty;

            System.IO.StreamReader reader = new System.IO.StreamReader(saveFile);
            key = reader.ReadLine(); //Will always be the first line, the KEY
            //corrupted file check
            if (key == null || key == string.Empty) {
                reader.Close();
                System.IO.File.Delete(saveFile);
                return;
            }
            jsonString = reader.ReadToEnd();
            reader.Close();
            // A copy of the key at the start of the text is stripped as a whole.
            if (jsonString.StartsWith(key, StringComparison.Ordinal)) {
                jsonString = jsonString.Substring(key.Length);
            }
            // The key is removed before this step, so it never passes through
            // SimpleEncryptDecrypt.
            jsonString = HelperGlobals.Instance.SimpleEncryptDecrypt(jsonString);

            // A missing leading brace is put back before parsing. An empty body makes this index
            // throw, and the catch below hides the backdrop.
            if (jsonString[0] != '{') {
                //shenanigans
                jsonString = "{" + jsonString;
            }

            // Game data may not be loaded yet, so parsing is deferred to a coroutine with its own
            // catch.
            StartCoroutine(_ShowPersonalShop(jsonString));
        } catch (Exception ex) {
            HelperGlobals.Instance.SendMessage("Cannot load save file: " + ex.Message, Constants.DebugType.Error);
            gameObject.SetActive(false);
        }

    }

    private IEnumerator _ShowPersonalShop(string data) {
        // Polls once per frame until the data singleton reports loaded, since the outfit and
        // animation lookups below depend on it.
        while (DataGlobals.Instance.IsDataLoaded() == false) {
            yield return null; //wait until data is loaded
        }

        try {
            PlayerGlobals loadedData = JsonReader.Deserialize<PlayerGlobals>(data);

            _AdjustShopFront(loadedData);
            SetSkin(loadedData._characterData.skinId);
            // Hair colour comes from a hex string, and the clothing id is passed along so the
            // outfit can hide the hair.
            SetHair(loadedData._characterData.hairId, HelperGlobals.Instance.HexToColor(loadedData._characterData.hairColorId),
                loadedData._characterData.clothingId);
            SetClothing(loadedData._characterData.clothingId);
        } catch (System.Exception ex) {
            // Logs the decrypted text and shows the player an error, but leaves the object's
            // active state unchanged.
            Debug.Log("After:\n" + data);
            HelperGlobals.Instance.SendMessage(ex.Message, Constants.DebugType.Error);
            GuiGlobals.Instance.ShowSimpleMessage("There was an error loading your file. Please contact support at [00ff00]contact@shopgame.example[-]");
        }
    }

    private void _AdjustShopFront(PlayerGlobals loadedData) {
        // A save from before the first shop has no shop front to draw.
        if (loadedData._listWorldShelves.Count == 0) {
            gameObject.SetActive(false);
            return;
        }
        //Change shopfront dimensions based on the first shop's level, 20 per grid column as in WorldController
        int shopWidth = 20 * (4 + loadedData._listWorldShelves[0].worldLevel * 2);
        int shopHeight = 120;

        //Outline + main-sprite change
        Transform wallTransform = _shopfront.Find("WallBase");
        _wallOutline = wallTransform.GetComponent<tk2dSlicedSprite>();
        // Outline is the shop width plus 22, e.g. 142 for width 120, and 8 taller than the walls.
        _wallOutline.dimensions = new Vector2(shopWidth + 24 - 2f, shopHeight + 8);
        //Outdoors ground
        _ground = _shopfront.Find("Ground").GetComponent<tk2dTiledSprite>();
        _ground.transform.localPosition = Vector3.zero;
        // Ground and floor are 14 wider than the shop; the ground keeps a fixed 160 height and
        // sits at the local origin.
        _ground.dimensions = new Vector2(shopWidth + 14, 160);
        //Outdoors glow
        tk2dSlicedSprite _glow = _shopfront.Find("Glow").GetComponent<tk2dSlicedSprite>();
        // The glow covers 120% of screen width and 110% of height, so it follows the current
        // window size.
        _glow.dimensions = new Vector2(Screen.width * 1.2f, Screen.height * 1.1f);
        //Top of the roof
        _topWall = wallTransform.Find("TileTop").GetComponent<tk2dTiledSprite>();
        // The roof is 26 wider than the shop (146 for 120) and sits 4 below the wall top, at y
        // 116.
        _topWall.dimensions = new Vector2(shopWidth + 24 + 2f, 52);
        _topWall.transform.localPosition = new Vector3(0, shopHeight - 4, 0);
        //Floor
        _floor = _shopfront.Find("Floor").GetComponent<tk2dTiledSprite>();
        _floor.dimensions = new Vector2(shopWidth + 14, 78);
        //Right Wall
        _rightWall = wallTransform.Find("TileRight").GetComponent<tk2dTiledSprite>();
        _rightWall.dimensions = new Vector2(6, shopHeight);
        // Side walls are 6 wide and centred at ±(shopWidth/2 + 3), e.g. ±63 for 120, framing the
        // back wall of width shopWidth.
        _rightWall.transform.localPosition = new Vector3((shopWidth / 2f) + 6 - 3, 0, 0);
        //Left Wall
        _leftWall = wallTransform.Find("TileLeft").GetComponent<tk2dTiledSprite>();
        _leftWall.dimensions = new Vector2(6, shopHeight);
        _leftWall.transform.localPosition = new Vector3(-((shopWidth / 2f) + 6) + 3, 0, 0);
        //Back Wall
        _backWall = wallTransform.Find("SlicedWall").GetComponent<tk2dTiledSprite>();
        _backWall.dimensions = new Vector2(shopWidth, shopHeight);
        //Carpet
        _carpet = _decoration.Find("Carpet").GetComponent<tk2dTiledSprite>();
        //Front Mat
        _frontMat = _decoration.Find("Front Mat").GetComponent<tk2dSprite>();
        //Fences
        _leftFence = wallTransform.Find("LeftWall").GetComponent<tk2dTiledSprite>();
        // Each fence is half the shop width minus 20 (40 for 120, 20 for level 0); its height is
        // kept and its outline copies its size.
        _leftFence.dimensions = new Vector2((shopWidth / 2f) - 20, _leftFence.dimensions.y);
        _leftFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _leftFence.dimensions;
        _rightFence = wallTransform.Find("RightWall").GetComponent<tk2dTiledSprite>();
        _rightFence.dimensions = new Vector2((shopWidth / 2f) - 20, _rightFence.dimensions.y);
        _rightFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _rightFence.dimensions;
        //Decorations
        _leftProp = _decoration.Find("LeftProp").GetComponent<tk2dSprite>();
        _rightProp = _decoration.Find("RightProp").GetComponent<tk2dSprite>();
        _leftDoor = _decoration.Find("LeftDoor").GetComponent<tk2dSprite>();
        _rightDoor = _decoration.Find("RightDoor").GetComponent<tk2dSprite>();
        
        //Extends
        _leftProp.transform.localPosition = new Vector3(_leftFence.transform.localPosition.x - _leftFence.dimensions.x, _leftProp.transform.localPosition.y, _leftProp.transform.localPosition.z);
        _rightProp.transform.localPosition = new Vector3(_rightFence.transform.localPosition.x + _rightFence.dimensions.x, _rightProp.transform.localPosition.y, _rightProp.transform.localPosition.z);

        // Styles come only from the first world shelf entry.
        if (_UpdateAllTheStyles(loadedData._listWorldShelves[0])) {
            // _UpdateAllTheStyles returns true on every path, so the backdrop is shown here.
            gameObject.SetActive(true);
        }
    }

    private bool _UpdateAllTheStyles(WorldDataObject worldObj) {
        // Each non-null style name selects a sprite by name from that sprite's collection; a null
        // keeps the prefab sprite, except that a missing carpet or front mat hides it and a
        // missing prop falls back to a fixed default sprite.
        WorldDataStyle wsData = new WorldDataStyle(worldObj.Roof, worldObj.Floor, worldObj.Doors, worldObj.Wallpaper, 
                                                    worldObj.Carpet, worldObj.Front_Mat, worldObj.Fence, 
                                                    worldObj.Left_Decor, worldObj.Right_Decor);
        if (wsData.Roof != null) {
            _topWall.SetSprite(_topWall.GetSpriteIdByName(wsData.Roof));
        }

        if (wsData.Floor != null) {
            _floor.SetSprite(_floor.GetSpriteIdByName(wsData.Floor));
        }

        if (wsData.Wallpaper != null) {
            _backWall.SetSprite(_backWall.GetSpriteIdByName(wsData.Wallpaper));
        }

        if (wsData.Fence != null) {
            // Both fences share one style name, as do both doors.
            _leftFence.SetSprite(_leftFence.GetSpriteIdByName(wsData.Fence));
            _rightFence.SetSprite(_rightFence.GetSpriteIdByName(wsData.Fence));
        }

        if (wsData.Doors != null) {
            _leftDoor.SetSprite(_leftDoor.GetSpriteIdByName(wsData.Doors));
            _rightDoor.SetSprite(_rightDoor.GetSpriteIdByName(wsData.Doors));
        }

        if (wsData.Carpet != null) {
            _carpet.SetSprite(_carpet.GetSpriteIdByName(wsData.Carpet));
            _carpet.gameObject.SetActive(true);
        } else {
            _carpet.gameObject.SetActive(false);
        }

        if (wsData.Front_Mat != null) {
            _frontMat.SetSprite(_frontMat.GetSpriteIdByName(wsData.Front_Mat));
            _frontMat.gameObject.SetActive(true);
        } else {
            _frontMat.gameObject.SetActive(false);
        }

        if (wsData.Left_Decor != null) {
            _leftProp.SetSprite(_leftProp.GetSpriteIdByName(wsData.Left_Decor));
        } else {
            _leftProp.SetSprite("Forest_prop000");
        }

        if (wsData.Right_Decor != null) {
            _rightProp.SetSprite(_rightProp.GetSpriteIdByName(wsData.Right_Decor));
        } else {
            _rightProp.SetSprite("Forest_prop000");
        }

        return true;
    }

    private void SetHair(string hairId, Color32 hairColor, string hackCloth) {
        _hackCloth = hackCloth;
        _hair.SetSprite(_hair.GetSpriteIdByName(hairId));
        string oId = DataGlobals.Instance.FindOutfitIdBySprite(_hackCloth);
        // An outfit that hides hair sets alpha to 0; otherwise alpha is 255, and the RGB colour is
        // kept either way.
        if (DataGlobals.Instance.GetDecorationData(oId).HideHair()) {
            _hair.color = new Color32(hairColor.r, hairColor.g, hairColor.b, 0);
        } else {
            _hair.color = new Color32(hairColor.r, hairColor.g, hairColor.b, 255);
        }
    }

    protected void SetSkin(string skinId) {
        _sprite.SetSprite(_sprite.GetSpriteIdByName(skinId));
        // The animation clip is chosen from the skin id through Constants and played immediately.
        string anim = Constants.GetAnimatorByString(skinId);
        //Set animation
        tk2dSpriteAnimationClip newClip = _animator.GetClipByName(anim);
        _animator.Play(newClip);
    }

    private void SetClothing(string clothId) {
        //Hack for -F
        _hackCloth = clothId;
        //Note: index of "_F" actually ends up being -2
        if (_hackCloth[_hackCloth.Length - 2] == '_') {
            if (_hackCloth[_hackCloth.Length - 1] == 'F' ||
                _hackCloth[_hackCloth.Length - 1] == 'M') {
                
                _hackCloth = _hackCloth.Remove(_hackCloth.Length - 1);
            }
        }
        _clothing.SetSprite(_clothing.GetSpriteIdByName(clothId));
    }

    private void Update() {
        
    }

    private void OnEnable() {
    }
}
