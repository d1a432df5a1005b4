/*
 * Blurs one render texture into another with the "Hidden/FastBlur" shader. The source is first
 * drawn at a size reduced by downsample powers of two. It is then blurred by blurIterations rounds
 * of two passes each, every pass writing to a fresh temporary texture, and the result is finally
 * stretched back into the destination. The material is built on the first Blur call and kept until
 * Release. When image effects or the shader are unavailable, Blur just copies the source.
 */
using System;
using UnityEngine;

public class BlurImageEffect
{
	public enum BlurType
	{
		StandardGauss = 0,
		SgxGauss = 1,
	}

	public BlurType blurType = BlurType.StandardGauss;

	[Range(0.0f, 2.0f)]
	public int downsample = 1;

	[Range(0.0f, 10.0f)]
	public float blurSize = 3.0f;

	[Range(1, 4)]
	public int blurIterations = 2;

    private static Shader blurShader = null;

    public const string BlurShader = "Hidden/FastBlur";
    Material blurMaterial = null;

	protected bool CheckSupport(bool needDepth)
	{
		if (!SystemInfo.supportsImageEffects)
		{
			return false;
		}
		
		if (needDepth && !SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth))
		{
			return false;
		}
		
		return true;
	}

	protected bool CheckResources ()
	{
		if (!CheckSupport(false))
		{
			return false;
		}
		
		if (blurMaterial == null)
		{
            if(blurShader == null)
            {
                blurShader = Shader.Find(BlurShader);
            }

			if(blurShader == null || !blurShader.isSupported)
            {
                return false;
            }
			blurMaterial = new Material(blurShader);
		}

		return blurMaterial != null;
	}

    public void Release()
    {
        if (blurMaterial)
        {
            GameObject.DestroyImmediate(blurMaterial);
        }
    }

    public void Blur(RenderTexture source, RenderTexture destination)
    {
        if (!CheckResources())
        {
            Graphics.Blit(source, destination);
            return;
        }

        // The sample spread is scaled to the reduced size: downsample 1 gives 1/2, so blurSize 3
        // yields _Parameter (1.5, -1.5).
        float oneOverBaseSize= 1.0f/ (1f * (1 << downsample));

        blurMaterial.SetVector("_Parameter", new Vector4(blurSize* oneOverBaseSize, -blurSize * oneOverBaseSize, 0.0f, 0.0f));
        source.filterMode = FilterMode.Bilinear;

        // Each shift halves the size once, so a 1920x1080 source with downsample 1 is blurred at
        // 960x540.
        var rtW = source.width >> downsample;
        var rtH = source.height >> downsample;

        // downsample
        var rt = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);

        rt.filterMode = FilterMode.Bilinear;
        Graphics.Blit(source, rt, blurMaterial, 0);
        var passOffs = 0;

        for (int i = 0; i < blurIterations; i++)
        {
            // Each round widens the spread by its index, so in the example above the second round
            // (i = 1) samples at 1.5 + 1 = 2.5.
            float iterationOffs = (i * 1.0f);

            blurMaterial.SetVector("_Parameter", new Vector4(blurSize * oneOverBaseSize + iterationOffs, -blurSize * oneOverBaseSize - iterationOffs, 0.0f, 0.0f));

            var rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt, rt2, blurMaterial, 1 + passOffs);

            // The previous texture is returned to the pool as soon as it has been read, so rt
            // always holds the only live intermediate result.
            RenderTexture.ReleaseTemporary(rt);
            rt = rt2;

            rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt, rt2, blurMaterial, 2+passOffs);

            RenderTexture.ReleaseTemporary(rt);
            rt = rt2;
        }

        Graphics.Blit(rt, destination);
        RenderTexture.ReleaseTemporary(rt);
    }
}
