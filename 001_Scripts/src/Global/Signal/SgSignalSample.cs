/*
 * Runs an image-processing chain once at start and shows each stage side by side. Each stage keeps
 * a signal, a colour image of it and a texture. Its ref target starts empty and is filled by the
 * call, and the next stage reads it. The chain takes the red channel, blurs it, thresholds it,
 * labels the connected regions and traces their edges. OnGUI then draws the original and five
 * stage textures in a grid of quarter-width, third-height cells.
 */
using UnityEngine;
// ======================================================================================
public class SgSignalSample : MonoBehaviour
{
    public Texture2D m_Texture;
// ======================================================================================
    SgSignal<Color>                     m_ImageOriginal;
// ---------------------------------------
    SgSignal<float>                     m_SignalRed;
    SgSignal<Color> m_ImageRed;
    Texture2D                           m_TextureRed;
// ---------------------------------------
        
    SgSignal<float>                     m_SignalThresh;
    SgSignal<Color> 					m_ImageThresh;
    Texture2D 							m_TextureThresh;
// ---------------------------------------
    SgSignal<int>                       m_SignalRegion;
    SgSignal<Color> 					m_ImageRegion;
    Texture2D                           m_TextureRegion;

    SgSignal<float>                     m_SignalFuzz;
    SgSignal<Color> 					m_ImageFuzz;
    Texture2D                           m_TextureFuzz;

    SgSignal<int>                       m_SignalBorder;
    SgSignal<Color> 					m_ImageBorder;
    Texture2D                           m_TextureBorder;
// ---------------------------------------
    // ======================================================================================
    void Start()
    {
        // Origine -----------------
        SgColor.ColorFromTexture(ref m_ImageOriginal, m_Texture);
        // Pass Red ---------------
        SgColor.FloatFromColor(ref m_SignalRed, m_ImageOriginal,1f,0f,0f,0f);
        // Maps values 0 to 1 onto a black-to-red ramp for display.
        SgColor.ColorFromFloat(ref m_ImageRed, m_SignalRed, 0f, 1f, Color.black,Color.red);
        SgColor.TextureFromColor(ref m_TextureRed, m_ImageRed);
        // Fuzz --------------------
        SgConvolve.GaussianFuzz(ref m_SignalFuzz, m_SignalRed,2);
        SgColor.ColorFromFloat(ref m_ImageFuzz, m_SignalFuzz, 0f, 1f, Color.black, Color.red);
        SgColor.TextureFromColor(ref m_TextureFuzz, m_ImageFuzz);
        // Threshodl-Max -------------
        SgMorpho.ThresholdMin(ref m_SignalThresh, m_SignalFuzz,0.9f);
        SgColor.ColorFromFloat(ref m_ImageThresh, m_SignalThresh, 0f, 1f, Color.black,Color.white);
        SgColor.TextureFromColor(ref m_TextureThresh, m_ImageThresh);
        // Connex-Region --------------
        int RegionNb = 0;
        // RegionNb is passed by ref and holds the region count after the call.
        SgRegionMap.ConnexRegions(ref m_SignalRegion,ref RegionNb,m_SignalThresh );
        Debug.Log("Number of regions in image : "+ RegionNb);
        SgColor.ColorFromRegion<int>(ref m_ImageRegion, m_SignalRegion);
        SgColor.TextureFromColor(ref m_TextureRegion, m_ImageRegion);

        var LStories = SgFollowEdge.FindAllEdges(m_SignalThresh);
        // A new int signal starts at 0 in every cell, so only traced edge points get a non-zero
        // region label below.
        m_SignalBorder = new SgSignal<int>(m_SignalRegion.GetSize());
        for(int r=0;r< LStories.Count;r++)
        {
            for(int p=0;p< LStories[r].m_LP.Count;p++)
            {
                // Each edge point takes the label of the region it lies in, so each outline is
                // coloured like its region.
                m_SignalBorder.Set(LStories[r].m_LP[p], m_SignalRegion.Get(LStories[r].m_LP[p]));
            }
        }
        SgColor.ColorFromRegion<int>(ref m_ImageBorder, m_SignalBorder);
        SgColor.TextureFromColor(ref m_TextureBorder, m_ImageBorder);
    }
   
    
    // ======================================================================================
    void Update()
    {
        

    }
    private void OnGUI()
    {
        // Screen split into four columns and three rows; only the first two rows are used.
        int W = Screen.width / 4;
        int H = Screen.height / 3;
        GUI.DrawTexture(new Rect(0, 0, W, H), m_Texture);
        GUI.DrawTexture(new Rect(W, 0, W, H), m_TextureRed);
        GUI.DrawTexture(new Rect(2*W, 0, W, H), m_TextureFuzz);

        GUI.DrawTexture(new Rect(3 * W, 0, W, H), m_TextureThresh);

        GUI.DrawTexture(new Rect(0, H, W, H), m_TextureRegion);
        GUI.DrawTexture(new Rect(W, H, W, H), m_TextureBorder);
    }
}
