// NGUI replacement: widgets (UIWidget, sprites and their atlas, labels, textures), the progress bar
// and UIRoot, written from the game's calls. Nothing is drawn: they hold the state the game reads.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A rectangle of width x height around its pivot, with a colour and a draw depth.</summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;
	/// <summary>width / height, kept while keepAspectRatio is not Free.</summary>
	public float aspectRatio = 1f;

	int mWidth = 100;
	int mHeight = 100;
	AspectRatioSource mKeepAspect = AspectRatioSource.Free;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	/// <summary>With BasedOnWidth, setting the width also sets the height from aspectRatio.</summary>
	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = value;
			if (mKeepAspect == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
		}
	}

	/// <summary>With BasedOnHeight, setting the height also sets the width from aspectRatio.</summary>
	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = value;
			if (mKeepAspect == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
		}
	}

	/// <summary>Switching away from Free takes the present width / height as the ratio to keep.</summary>
	public AspectRatioSource keepAspectRatio
	{
		get { return mKeepAspect; }
		set
		{
			mKeepAspect = value;
			if (value != AspectRatioSource.Free && mHeight != 0) aspectRatio = (float)mWidth / mHeight;
		}
	}

	public Vector2 localSize => new Vector2(mWidth, mHeight);

	public void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
		if (mKeepAspect != AspectRatioSource.Free && h != 0) aspectRatio = (float)w / h;
	}

	/// <summary>Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)pivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	public void MarkAsChanged() { }

	/// <summary>Fits the BoxCollider on this object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector2 po = pivotOffset;
		box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Type type = Type.Simple;
	public Flip flip = Flip.Nothing;
}

/// <summary>A sprite drawn from an atlas by name.</summary>
public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	/// <summary>Takes the pixel size of the sprite in the atlas.</summary>
	public void MakePixelPerfect()
	{
		UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sd == null) return;
		AspectRatioSource keep = keepAspectRatio;
		keepAspectRatio = AspectRatioSource.Free;
		SetDimensions(sd.width, sd.height);
		keepAspectRatio = keep;
	}
}

/// <summary>One named picture of an atlas: only its pixel size is kept.</summary>
[Serializable]
public class UISpriteData
{
	public string name;
	public int width;
	public int height;
}

/// <summary>A set of named sprites with their pixel sizes (placeholders, no image).</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		foreach (UISpriteData sd in spriteList) if (sd.name == name) return sd;
		return null;
	}

	public UISpriteData AddSprite(string name, int width, int height)
	{
		var sd = new UISpriteData { name = name, width = width, height = height };
		spriteList.Add(sd);
		return sd;
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public Effect effectStyle = Effect.None;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

/// <summary>A bar filled to value, from 0 to 1; onChange runs when the value changes.</summary>
public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

/// <summary>The top of a UI hierarchy; every enabled root is in list.</summary>
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }
}
