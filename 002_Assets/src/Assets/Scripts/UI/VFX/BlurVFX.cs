/*
 * Blurs the camera image: the source is shrunk into a temporary texture with pass 0, passes 1 and
 * 2 run blurIterations times with a widening offset, and pass 3 writes to the destination with the
 * unblurred source bound as _OriginTex. Each temporary texture is released once replaced.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class BlurVFX : MonoBehaviour {

	public Material blurMaterial;
	
	[Range(0, 2)]public int downsample = 1;
	[Range(0.0F, 10.0F)]public float blurSize = 3.0F;
	[Range(1, 4)]public int blurIterations = 2;
	
	void Start () 
	{
		// With no material the component disables itself, so OnRenderImage is not called.
		if(blurMaterial == null)
		{
			enabled = false;
		}
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// widthMod is 1 / 2^downsample: with downsample 1 and blurSize 3 the offset is 1.5, and a
		// 1920-wide source renders at 960.
		float widthMod = 1f / (1f * (1 << downsample));
		
		blurMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
		source.filterMode = FilterMode.Bilinear;
		
		int renderWidth = source.width >> downsample;
		int renderHeight = source.height >> downsample;
		
		// 到这里把屏幕变得模糊了。
		RenderTexture renderBuffer = RenderTexture.GetTemporary(renderWidth, renderHeight, 0, source.format);
		renderBuffer.filterMode = FilterMode.Bilinear;
		Graphics.Blit(source, renderBuffer, blurMaterial, 0);
	
		for(int i = 0; i < blurIterations; i ++) 
		{
			// Each iteration adds i to the offset, so with those numbers iteration 1 uses 2.5.
			float iterationOffset = (i * 1.0f);
			blurMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod + iterationOffset, 
				-blurSize * widthMod - iterationOffset, 0.0f, 0.0f));
			
			RenderTexture render = RenderTexture.GetTemporary (renderWidth, renderHeight, 0, source.format);
			render.filterMode = FilterMode.Bilinear;
			Graphics.Blit (renderBuffer, render, blurMaterial, 1);
			RenderTexture.ReleaseTemporary (renderBuffer);
			renderBuffer = render;
			render = RenderTexture.GetTemporary (renderWidth, renderHeight, 0, source.format);
			render.filterMode = FilterMode.Bilinear;
			Graphics.Blit (renderBuffer, render, blurMaterial, 2);
			RenderTexture.ReleaseTemporary (renderBuffer);
			renderBuffer = render;
		}
		
		blurMaterial.SetTexture("_OriginTex", source);
		Graphics.Blit (renderBuffer, destination, blurMaterial, 3);
		RenderTexture.ReleaseTemporary (renderBuffer);
	}
}
