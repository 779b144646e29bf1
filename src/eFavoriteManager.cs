/*
 * Keeps a list of favourite image targets and shows one UI item per favourite under uiRoot. In
 * scene-target mode the list comes from the inspector. Otherwise Start loads favourite.xml,
 * matches its records by name to image targets found in the scene, and builds an item for each.
 * AddFavoriteItem records a new target and rewrites the file. Each item carries its list index, so
 * OnFavoriteItem can trigger tracking on the matching target.
 */
using System;
using System.Collections.Generic;
using Vuforia;
using UnityEngine;
using UnityEngine.UI;

public class eFavoriteManager : MonoBehaviour
{
    public bool useSceneTarget;

    public GameObject uiRoot;

    public List<FavoriteItem> favoriteItems;

    private GameObject uiItem;

    private eAppManager appmanager;

    private string favoritePath;

    public FAVORITEDATA.DATA _data;

    private xml _xml;

    private ImageTargetBehaviour[] sceneTarget;

    private void Start()
    {
        // Empty data is prepared so AddFavoriteItem works even when no file is loaded; the
        // non-scene branch of LoadFavoriteItem replaces it.
        this._data = new FAVORITEDATA.DATA();
        this._data.item = new List<FAVORITEDATA.ITEM>();
        this.uiItem = (GameObject)Resources.Load("Prefabs/FavItem");
        this.appmanager = FindObjectOfType<eAppManager>();
        this._xml = base.GetComponent<xml>();
        // Must be set before LoadFavoriteItem, which uses the path for the editor file location
        // and for item images.
        this.favoritePath = this.appmanager.GetProbjectPath();
        this.LoadFavoriteItem();
    }

    public int GetFavoriteNum()
    {
        if (this.favoriteItems != null)
        {
            return this.favoriteItems.Count;
        }
        return 0;
    }

    public void AddFavoriteItem(GameObject target)
    {
        // Skips null targets and targets already listed, matched by object reference. The target
        // needs ImageTargetBehaviour and eImageTarget components.
        if (target != null && !this.isInFavoriteList(target))
        {
            if (this.favoriteItems == null)
            {
                this.favoriteItems = new List<FavoriteItem>();
            }
            FAVORITEDATA.ITEM it = new FAVORITEDATA.ITEM();
            it.Name = target.GetComponent<ImageTargetBehaviour>().ImageTarget.Name;
            it.Date = DateTime.Now.ToString();
            it.Background = target.GetComponent<eImageTarget>().targetTexture;
            this._data.item.Add(it);
            this.AddFavoriteTarget(target, it);
            // The whole record set is rewritten after every addition.
            this._xml.Save(this.GetFavoriteFile(), this._data, typeof(FAVORITEDATA.DATA));
        }
    }

    /// <summary>
    /// Gives the target its FavoriteItem and its list item, whose image is loaded from the record's
    /// Background through the DATA/Image cache under favoritePath.
    /// </summary>
    private void AddFavoriteTarget(GameObject target, FAVORITEDATA.ITEM it)
    {
        FavoriteItem fav = new FavoriteItem();
        fav.go = target;
        this.favoriteItems.Add(fav);
        GameObject go = this.CreateFavoriteItem(this.favoriteItems.Count - 1, it.Name, it.Date);
        GameObject lo = new GameObject();
        lo.AddComponent<eLoadFavoriteItemImage>();
        lo.GetComponent<eLoadFavoriteItemImage>().Load(it.Background, this.favoritePath, go);
    }

    /// <summary>
    /// The prefab needs its Text children at child indices 2 and 3.
    /// </summary>
    private GameObject CreateFavoriteItem(int id, string tname, string tdesc)
    {
        GameObject go = Instantiate(uiItem) as GameObject;
        go.GetComponent<eFavoriteItem>().InitLocalItem(id, this);
        go.transform.GetChild(2).GetComponent<Text>().text = tname;
        go.transform.GetChild(3).GetComponent<Text>().text = tdesc;
        go.transform.SetParent(this.uiRoot.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(1, 1, 1);
        return go;
    }

    /// <summary>
    /// In the editor the file sits in the project path's DATA/Favorite folder; elsewhere it sits
    /// under persistent data.
    /// </summary>
    private string GetFavoriteFile()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return this.favoritePath + "/DATA/Favorite/favorite.xml";
        }
        return Application.persistentDataPath + "/Favorite/favorite.xml";
    }

    /// <summary>
    /// Logs i at error level.
    /// </summary>
    public void Test(int i)
    {
        Debug.LogError(i);
    }

    private void LoadFavoriteItem()
    {
        // Targets are collected once here, so targets created later are never matched by name.
        this.sceneTarget = FindObjectsOfType<ImageTargetBehaviour>();
        if (this.useSceneTarget)
        {
            // Uses the inspector list. Each target needs a Renderer.
            for (int i = 0; i < this.favoriteItems.Count; i++)
            {
                GameObject go = this.CreateFavoriteItem(i, this.favoriteItems[i].itemName, this.favoriteItems[i].itemDescription);
                Texture tex = this.favoriteItems[i].go.GetComponent<Renderer>().material.mainTexture;
                go.GetComponentInChildren<RawImage>().texture = tex;
            }
        }
        else
        {
            // Replaces any favourites held in memory with the saved records whose targets are in
            // the scene. Records for other targets stay in _data but get no item.
            this.favoriteItems = new List<FavoriteItem>();
            this._data = (this._xml.Load(this.GetFavoriteFile(), typeof(FAVORITEDATA.DATA)) as FAVORITEDATA.DATA);
            for (int i = 0; i < this._data.item.Count; i++)
            {
                GameObject tar = this.GetImageTarget(this._data.item[i].Name);
                if (tar != null)
                {
                    this.AddFavoriteTarget(tar, this._data.item[i]);
                }
            }
        }
    }

    /// <summary>
    /// Compares by object reference against favoriteItems, which must already exist.
    /// </summary>
    public bool isInFavoriteList(GameObject tar)
    {
        for (int i = 0; i < this.favoriteItems.Count; i++)
        {
            if (tar.Equals(this.favoriteItems[i].go))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// id is the list index the item received from CreateFavoriteItem.
    /// </summary>
    public void OnFavoriteItem(int id)
    {
        this.favoriteItems[id].go.GetComponent<eImageTarget>().OnTrackingFound(true);
    }

    /// <summary>
    /// Returns the first collected scene target whose ImageTarget name equals tarname, or null.
    /// </summary>
    private GameObject GetImageTarget(string tarname)
    {
        for (int i = 0; i < this.sceneTarget.Length; i++)
        {
            if (tarname.Equals(sceneTarget[i].ImageTarget.Name))
            {
                return sceneTarget[i].gameObject;
            }
        }
        return null;
    }
}

/// <summary>
/// One favourite: go is its target object, and itemName and itemDescription are read only in
/// scene-target mode.
/// </summary>
[Serializable]
public class FavoriteItem
{
    public GameObject go;

    public string itemName;

    public string itemDescription;
}
