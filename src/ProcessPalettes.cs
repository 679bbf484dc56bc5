/*
 * Turns .vox voxel models stored as Resources text assets into flat card icons.
 * StartThumbnailProcessing, or Space in Update, builds the file list from QuestionManager and
 * clears a 512x512 sheet. Update then calls LoadNextVoxel once per frame, and
 * LoadVoxelCreateTexture parses the file with FromMagica, projects the voxels onto x and y, draws
 * a 24x24 icon and copies it into the next sheet cell, saving the sheet or a per-question image to
 * disk. particleData, row, col and loadIndex carry state between these calls, and LateUpdate shows
 * particleData and the collected palette in two particle systems.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ProcessPalettes : MonoBehaviour
{

	/// <summary>
	/// One 4-byte voxel record: three coordinates and a palette index. With subsample set, each
	/// coordinate is halved by integer division, e.g. 45 becomes 22, so a 64-wide model lands in 0
	/// to 31.
	/// </summary>
	public struct MagicaVoxelData
	{
		public MagicaVoxelData(BinaryReader stream, bool subsample)
		{
			x = (byte)(subsample ? stream.ReadByte() / 2 : stream.ReadByte());
			y = (byte)(subsample ? stream.ReadByte() / 2 : stream.ReadByte());
			z = (byte)(subsample ? stream.ReadByte() / 2 : stream.ReadByte());
		    color = stream.ReadByte();
		}

		public byte x, y, z, color;
	}
    public bool smash = false;
    public int outputCount = 0;
    /// <summary>
    /// Each entry is a Resources asset name, optionally followed by '|' and a question ID, the form
    /// LoadFileListFromQuestionData builds.
    /// </summary>
    public List<string> filename = new List<string>();
    public int loadIndex = -1;
    public bool tooglestart = true;
    public ParticleSystem ps;
    public ParticleSystem psPalette;
    float scale = 1f;
    public string outputPath = string.Empty;
    List<ParticleData> particleData = new List<ParticleData>();
    Vector3 vCentrePos = Vector3.zero;
    public bool initialisedPosition = false;
    public Dictionary<string, Color> colorPalette = new Dictionary<string, Color>();
    public List<string> colorPaletteList = new List<string>();
    public bool saveSShot = false;
    public bool hasWrittenPalette = false;
    public Texture2D iconTexture;
    public Texture2D bigTexture;
    public bool doBigFile = true;
    public bool overwrite = true;
    public bool singleOutput = true;
    /// <summary>
    /// Icon cell size in pixels. 512 / 24 is 21 by integer division, so the sheet holds 21 columns
    /// by 21 rows, leaving 8 unused pixels at the right and top.
    /// </summary>
    int xSpace = 24;
    int ySpace = 24;
    /// <summary>
    /// Current sheet row, counted down from 20 because texture row 0 is at the bottom, so the first
    /// icons fill the top band (y 480 to 503).
    /// </summary>
    int row = 31;
    int col = 0;
    int maxWidth = -1;
    int maxHeight = -1;
    string maxHeightVox = string.Empty;
    string maxWidthVox = string.Empty;
    bool processFiles = false;
    /// <summary>
    /// Voxel counts of models with more than 500 voxels, keyed by load index followed by the file
    /// entry; written out when a run finishes.
    /// </summary>
    Dictionary<string, int> voxelCount = new Dictionary<string, int>();
    

    void Start()
    {
         
        row = (512 / ySpace) - 1;
    }

    /// <summary>
    /// Fills filename with one entry per question: its first voxel name and its unique ID joined by
    /// '|', which LoadVoxelCreateTexture splits apart again.
    /// </summary>
    void LoadFileListFromQuestionData()
    {

        filename.Clear();

        foreach (var q in Singleton<QuestionManager>.Instance.questionDictionary)
        {
            filename.Add(q.Value.voxList[0] + "|" + q.Value.uniqueID);
        }
    }
    void LoadFileList()
	{
        // Reads a CRLF-separated listing, strips the .vox extension, and keeps only names without
        // '_', '-', '!', "prop" or ".txt". These entries have no '|' part.
        TextAsset t = (TextAsset)Resources.Load("filelist", typeof(TextAsset));
        string list = t.text;
        string[] files = list.Split(new string[] { "\r\n" },StringSplitOptions.RemoveEmptyEntries);
        for (int f = 0; f < files.Length; f++)
        {
            files[f] = files[f].Replace(".vox",string.Empty);
        }
        filename.Clear();
        for (int f = 0; f < files.Length; f++)
        {
            if (!files[f].Contains("_") &&
                !files[f].Contains(".txt") &&
                !files[f].Contains("-")&&
                !files[f].Contains("prop")&&
                !files[f].Contains("!"))
                filename.Add(files[f]);
        }

    }
	
    // "open" file
    bool LoadNextVoxel()
    {
        // Returns true once the index passes the end. After a load it returns singleOutput, which
        // Update treats as finished, so with singleOutput true a run stops after one file.
        loadIndex++;
        if (loadIndex >= filename.Count)
        {
            return true;
        }

        LoadVoxelCreateTexture();
        smash = false;
        return singleOutput;
    }

    string GetRGBName(Color col)
    {
        // Builds a text key from the rounded-up 0-255 channels, e.g. (1, 0.5, 0) gives "255 128 0"
        // because 127.5 rounds up. Colours with the same key share one palette entry.
        string name = Mathf.CeilToInt(col.r * 255).ToString() + " ";
        name += Mathf.CeilToInt(col.g * 255).ToString() + " ";
        name += Mathf.CeilToInt(col.b * 255).ToString();

        return (name);
    }
    void LoadVoxel()
    {
        // Uses the entry directly as the asset name, without splitting off a '|' suffix.
        TextAsset t = (TextAsset)Resources.Load(filename[loadIndex]);
		Stream mstream = new MemoryStream((t.bytes));
		BinaryReader bRead = new BinaryReader(mstream);
        List<Color> colorList = new List<Color>();
        MagicaVoxelData [] data = FromMagica(bRead,ref colorList) ;
        Vector3 offset = new Vector3(scale * 0.5f,scale * 0.5f,scale * 0.5f);
        Vector3 pos = Vector3.zero;
        initialisedPosition = false;
		particleData.Clear();
        if (data != null)
        {
            for (int i = 0; i < data.Length;i++)
            {
				MagicaVoxelData voxel = data[i];

                pos.x = voxel.x;
                // y and z are swapped so the file's z axis becomes Unity's vertical y axis.
                pos.y = voxel.z;
                pos.z = voxel.y;
                //if this is our magic marker save it off and discard it
                if (colorList[voxel.color - 1].g > 0.99f && colorList[voxel.color - 1].r < 0.01f && colorList[voxel.color - 1].b < 0.01f)
                {
                    vCentrePos = pos;
                    continue;                    
                }
                // The half-unit offset moves each particle to the middle of its voxel cell.
                pos += offset;
                {
					ParticleData p = new ParticleData(pos,colorList[voxel.color-1],1.0f);
                    string colName = GetRGBName(colorList[voxel.color - 1]);
                    if (!colorPalette.ContainsKey(colName))
                    {
                        colorPalette.Add(colName, colorList[voxel.color - 1]);
                        colorPaletteList.Add(colName);
                    }
					particleData.Add(p);
                }
            }

        }
        // Sorted as text, so "100 0 0" comes before "20 0 0". This order fixes the palette
        // particle layout and WritePalette's byte order.
        colorPaletteList.Sort();
    }
    void LoadVoxelCreateTexture()
    {
        // info[0] is the asset name and info[1] the question ID. A missing asset is logged and
        // leaves data null, so only the cell advance and the sheet save below run.
        string [] info = filename[loadIndex].Split('|');
        TextAsset t = (TextAsset)Resources.Load(info[0]);
        if (t == null)
            Debug.LogError("Error in " + filename[loadIndex]);
        List<Color> colorList = new List<Color>();
        MagicaVoxelData[] data = t == null ? null : FromMagica(new BinaryReader(new MemoryStream(t.bytes)), ref colorList);
        Vector3 pos = Vector3.zero;
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        initialisedPosition = false;
        particleData.Clear();
        int w = -1;
        int h = -1;
        if (data != null)
        {
            bool foundGreenMarker = false;
            if (data.Length > 500)
            {
                voxelCount[loadIndex.ToString() + filename[loadIndex]] = data.Length;
            }
            for (int i = 0; i < data.Length; i++)
            {
                MagicaVoxelData voxel = data[i];

                pos.x = voxel.x;
                pos.y = voxel.z;
                pos.z = voxel.y;
                //if this is our magic marker note it and discard it
                if (colorList[voxel.color - 1].g > 0.99f && colorList[voxel.color - 1].r < 0.01f && colorList[voxel.color - 1].b < 0.01f)
                {
                    foundGreenMarker = true;
                    continue;
                }
                if (colorList[voxel.color - 1].g < 0.01f && colorList[voxel.color - 1].r > 0.99f && colorList[voxel.color - 1].b > 0.99f)
                {
                    Debug.LogError("MAGENTA MARKER IN THIS ONE");
                }
                // Bounds cover only x and the vertical y, the two axes of the icon; depth z does
                // not affect the icon size.
                min.x = (min.x < pos.x ? min.x : pos.x);
                min.y = (min.y < pos.y ? min.y : pos.y);
                max.x = (max.x > pos.x ? max.x : pos.x);
                max.y = (max.y > pos.y ? max.y : pos.y);
                {

                    ParticleData p = new ParticleData(pos, colorList[voxel.color - 1], 1.0f);
                    particleData.Add(p);
                }
            }
            // A model without the green marker logs an error and pauses the editor through
            // Debug.Break.
            if (!foundGreenMarker)
            {
                Debug.LogError("MISSING GREEN MARKER ON " + info[0]);
                Debug.Break();
            }
            // Orders particles by ascending z, so for each icon pixel the lowest-z voxel comes
            // first and the alpha test below keeps it.
            particleData.Sort(delegate(ParticleData x, ParticleData y)
                {
                    if (x.vPosition.z < y.vPosition.z)
                        return - 1;
                    return 1;
                });
            // Extent and centring offset, e.g. x from 3 to 18 gives w = 16 and xx = (24 - 16) / 2
            // = 4, so icon columns 4 to 19 are used.
            w = (int)((max.x - min.x) + 1);
            h = (int)((max.y - min.y) + 1);
            int xx = (xSpace - w) / 2;
            int yy = (ySpace -h) / 2;
           
            // Widest and tallest models so far, logged when the run finishes.
            if (w > maxWidth)
            {
                maxWidth = w;
                maxWidthVox = t.name;
            }
            if (h > maxHeight)
            {
                maxHeight = h;
                maxHeightVox = t.name;
            }
            // The previous file's icon is destroyed before a fresh 24x24 texture is made, so one
            // icon texture exists at a time.
            Destroy(iconTexture);
            iconTexture = new Texture2D(xSpace, ySpace, TextureFormat.RGBA32, true);
            iconTexture.filterMode = FilterMode.Point;
            iconTexture.Apply(true);

            // Clearing to transparent makes zero alpha mean an unfilled pixel for the test below.
            Color[] cols = new Color[xSpace * ySpace];
            for (int x = 0; x < (xSpace * ySpace); x++)
            {
                cols[x] = Color.clear;
            }
            iconTexture.SetPixels(cols);
            for (int p = 0; p < particleData.Count; p++)
            {

                int xv = (int)(particleData[p].vPosition.x - min.x) + xx;
                int yv = (int)(particleData[p].vPosition.y - min.y) + yy;
                float a = iconTexture.GetPixel(xv, yv).a;
                // Only the first particle per pixel is written, with alpha forced to 1. The same
                // colour goes into the sheet at this cell, e.g. col 2, row 20 places icon pixel
                // (xv, yv) at (48 + xv, 480 + yv).
                if (a < 0.01f)
                {
                    particleData[p].color.a = 1.0f;
                    iconTexture.SetPixel(xv, yv, particleData[p].color);
                    bigTexture.SetPixel(col * xSpace + xv, row * ySpace + yv,particleData[p].color);
                }
            }
            // In per-question mode the icon is named after the question ID passed through
            // RoundManager.EncodeString; the decoded form is only logged. Existing files are kept
            // unless overwrite is set, and both PNG and JPG are written.
            if (!doBigFile)
            {
                string fname = info[1];
                iconTexture.filterMode = FilterMode.Point; 
                iconTexture.Apply(true);
                string eString = Singleton<RoundManager>.Instance.EncodeString(fname);
                string dString = Singleton<RoundManager>.Instance.DecodeString(eString);
                string filePath = Application.dataPath + "/cardtextures/resources/Single/i_" + eString;
                Debug.Log(fname + "->" + eString + " -> " + dString + ":" + filePath);
                if (!File.Exists(filePath + ".png") || overwrite)
                {
                    byte[] bytes = iconTexture.EncodeToPNG();
                    File.WriteAllBytes(filePath + ".png", bytes);
                    byte[] bytesJPG = iconTexture.EncodeToJPG();
                    File.WriteAllBytes(filePath + ".jpg", bytesJPG);
                }

            }
        }
        // Advances to the next cell even for a missing file, leaving that cell empty. After column
        // 20 it wraps to column 0 of the row below.
        col++;
        int maxCol = (512 / xSpace) - 1;
        if (col > maxCol)
        {
            col = 0;
            row--;
        }
        // The whole sheet is encoded and rewritten after every file, so the file on disk holds the
        // icons made so far.
        if (doBigFile)
        {
            string outputP = Application.dataPath + "/CardTextures/Resources/CardImages.png";
            byte[] bytes = bigTexture.EncodeToPNG();
            File.WriteAllBytes(outputP, bytes);
            Debug.Log(string.Format("BIG FILE {0} [{1},{2}] Outputting {3} {4} [{5}X{6}]", outputCount,row, col, info[1], outputP,w,h));
        }
        outputCount++;
    }

    public void StartThumbnailProcessing()
    {
        // Starts a run with a cleared 512x512 sheet from its top-left cell; loadIndex is -1 so the
        // first LoadNextVoxel loads entry 0.
        bigTexture = new Texture2D(512, 512, TextureFormat.ARGB32, false);
        // Every pixel starts transparent, so unused cells stay empty in the saved sheet.
        Color[] cols = new Color[512 * 512];
        for (int i = 0; i < 512 * 512; i++)
        {
            cols[i] = Color.clear;
        }
        bigTexture.SetPixels(cols);
        row = (512 / ySpace) - 1;
        col = 0;
        loadIndex = -1;
        LoadFileListFromQuestionData();
        processFiles = true;
    }

    void Update()
    {
        // Space starts a run only when none is in progress.
        if (!processFiles && Input.GetKeyDown(KeyCode.Space))
        {
            StartThumbnailProcessing();
        }
        // Stops processing and resets the index whenever it is already past the list.
        if (loadIndex >= filename.Count)
        {
            processFiles = false;
            loadIndex = 0;
        }
        if (processFiles)
        {
            // One file per frame, so the icons are produced over successive frames.
            bool finished = LoadNextVoxel();
            if (finished)
            {
                saveSShot = false;
                processFiles = false;
                Debug.Log("Max Width = " + maxWidth + " " + maxWidthVox);
                Debug.Log("Max Height = " + maxHeight + " " + maxHeightVox);
                // At the end, logs the widest and tallest models and writes each voxelCount entry
                // as count then key to a text file at a fixed path.
                StreamWriter countWriter = new StreamWriter("c:\\users\\devuser2\\desktop\\VoxelCounts.txt");
                foreach (var vc in voxelCount)
                {
                    Debug.Log(vc.Value + " " + vc.Key);
                    countWriter.WriteLine(vc.Value + "," + vc.Key);
                }
                countWriter.Close();
            }
        }
    }

    void UpdateRotation()
    {
    }
	
	/// <summary>
	/// Parses the .vox chunk format: a 4-character signature and a version, then chunks each headed
	/// by a 4-character id, its content size and its children's size. Voxel records come from XYZI,
	/// and the 256 colours from RGBA are appended to colorList as 0-1 floats. A signature other
	/// than "VOX " returns null, and so does a voxel count of zero.
	/// </summary>
	public static MagicaVoxelData[] FromMagica(BinaryReader stream, ref List<Color> colorList)
	{
		ushort[] palette = null;

        MagicaVoxelData[] voxels = null;
		// magic
		string signature = new string(stream.ReadChars(4));
		int version = stream.ReadInt32();

		// file type
		if (signature == "VOX ")
		{
			int size_x = 0;
			int size_y = 0;
		    int size_z = 0;
            bool subsample = false;

			// Children are not skipped. A container chunk with no content of its own is followed
			// directly by its children, so the loop reads them as the next chunks.
			while (stream.BaseStream.Position < stream.BaseStream.Length)
			{
				char[] chunkId = stream.ReadChars(4);
				int chunkSize = stream.ReadInt32();
				int childChunks = stream.ReadInt32();

				string chunkName = new string(chunkId);

				// size chunk
				if (chunkName == "SIZE")
				{
					size_x = stream.ReadInt32();
					size_y = stream.ReadInt32();
					size_z = stream.ReadInt32();
                    // Subsampling depends only on x or y exceeding 32, and it applies to voxel
                    // records read after this chunk, so SIZE must come before XYZI to take effect.
                    if (size_x > 32 || size_y > 32)
                    {
                        subsample = true;
                    }

					// Skip any excess bytes
					stream.ReadBytes(chunkSize - 12);
				}
				// xyzi chunk
				else if (chunkName == "XYZI")
				{
					// XYZI and RGBA are read by their fixed layout (a count plus 4 bytes per
					// voxel; 256 times 4 bytes) without consulting chunkSize.
					int count = stream.ReadInt32();// *voxel(4) -- voxel count

					voxels = new MagicaVoxelData[count];
					for (int index = 0; index < voxels.Length; index++)
					{
						voxels[index] = new MagicaVoxelData(stream,subsample);
                        
					}
				}
				else if (chunkName == "RGBA")
				{
					// Read in the file palette
					palette = new ushort[256]; //256*int
					for (int i = 0; i < 256; i++)
					{
						byte r = stream.ReadByte();
						byte g = stream.ReadByte();
						byte b = stream.ReadByte();
						byte a = stream.ReadByte();
						palette[i] = (ushort)(((r & 31) << 10) | ((g & 31) << 5) | (b & 31));
					    colorList.Add(new Color(r/255.0f,g/255.0f,b/255.0f,255));
					}
				}
                else
                {
                    // It's an unknown chunk
                    // Skip the bytes it occupies
                    stream.ReadBytes(chunkSize);
                }
			}

			// A file without an XYZI chunk leaves voxels null here.
			if (voxels.Length == 0)
				return null;
		}

		return voxels;
	}

    void OnGUI()
    {
        // Shows how many distinct colour keys have been collected across loaded models.
        GUI.Label(new Rect(10, 10, 100, 100),string.Format("unique palette entries {0}",colorPalette.Count()));
    }	
	/// <summary>
	/// Writes three bytes per palette colour in colorPaletteList order. Channels are truncated here
	/// but rounded up in GetRGBName, so 0.5 is written as 127 while its key says 128. Any existing
	/// file is deleted first because CreateNew fails if the file exists.
	/// </summary>
	void WritePalette()
    {
	    string paletteFilePath = @"C:\Users\devuser\Dropbox\Draredex\MagicaVoxel\vox\celebsOut\palette.bytes";
	    File.Delete(paletteFilePath);
	    BinaryWriter sw = new BinaryWriter(File.Open(paletteFilePath, FileMode.CreateNew));
	    for (int i = 0; i < colorPaletteList.Count; i++)
	    {
	        Color c =  colorPalette[colorPaletteList[i]];
	        byte r = (byte)(c.r * 255);
            byte g = (byte)(c.g * 255);
            byte b = (byte)(c.b * 255);
            sw.Write(r);
            sw.Write(g);
            sw.Write(b);
	    }
	    sw.Close();


	}
    

 
    void LateUpdate()
    {
        // Runs once after each load, since the loaders clear initialisedPosition. It emits one
        // particle per voxel, places it relative to vCentrePos (set only by LoadVoxel) and pauses
        // the system so the model stays still.
        if (!initialisedPosition)
        {
            if (ps != null)
            {
                ps.maxParticles = particleData.Count;
                ps.Emit(ps.maxParticles);
                ps.Pause(true);
                ParticleSystem.Particle[] newParticles = new ParticleSystem.Particle[ps.maxParticles];
                for (int i = 0; i < particleData.Count; i++)
                {
                    newParticles[i].position = particleData[i].vPosition - vCentrePos;
                    newParticles[i].rotation = 0.0f;
                    newParticles[i].startColor = particleData[i].color;

                    newParticles[i].angularVelocity = 0.0f;
                    newParticles[i].startSize = scale;
                }
                ps.SetParticles(newParticles, ps.maxParticles);
            }
            initialisedPosition = true;
            if (ps != null)
            {
                ps.Pause(true);
                ps.startSize = 1.0f;
            }


        }
        // Rebuilt every frame as a 16 by 16 grid of swatches 0.1 apart, shifted 1 unit in x. It
        // shows the first 256 sorted palette colours, with magenta in unused slots.
        if (psPalette != null)
        {

            psPalette.maxParticles = 16*16;
            psPalette.Emit(psPalette.maxParticles);
            psPalette.Pause(true);
            ParticleSystem.Particle[] newParticles = new ParticleSystem.Particle[psPalette.maxParticles];
            int loop = 0;
            for (int x = 0;x<16;x++ )
            {
                for (int y = 0; y < 16; y++)
                {
                    newParticles[loop].position = new Vector3(x * 0.1f + 1.0f, y * 0.1f, 0.0f);
                    newParticles[loop].rotation = 0.0f;
                    newParticles[loop].startColor = (colorPaletteList.Count > loop) ? colorPalette[colorPaletteList[loop]] : Color.magenta;                       
                    newParticles[loop].angularVelocity = 0.0f;
                    newParticles[loop].startSize = scale;
                    loop++;
                }
                 psPalette.SetParticles(newParticles, psPalette.maxParticles);
            }
           
           psPalette.Pause(true);
            psPalette.startSize = 1.0f; 
        }



    }
    /// <summary>
    /// Writes a compact voxel file: the "VXD " signature, the voxel count as a 16-bit value, then
    /// three bytes per voxel.
    /// </summary>
    void ToMagica(BinaryWriter streamWrite)
    {
        int bytesWritten = 0;
        // write the magic
        string sig = "VXD ";
        streamWrite.Write(sig.ToCharArray());
        bytesWritten += 4;
        streamWrite.Write((short)particleData.Count);
        bytesWritten += 2;
        for (int i = 0; i < particleData.Count; i++)
        {
            byte x = (byte)(particleData[i].vPosition.x);
            byte y = (byte)(particleData[i].vPosition.y);
            byte z = (byte)(particleData[i].vPosition.z);
            byte pal = 0; 
            // Each coordinate keeps only its low 5 bits (0 to 31), and the three are packed into
            // 15 bits written low byte first. For example, (3, 5, 7) gives 3072 + 160 + 7 = 3239,
            // written as 167 then 12. The palette byte is always 0.
            ushort v = (ushort)(((x & 31) << 10) | ((y & 31) << 5) | (z & 31));
            byte byteL = (byte)(v & 0xff);
            byte byteH = (byte)(v>>8 & 0xff);
            streamWrite.Write(byteL);
            bytesWritten += 1;
            streamWrite.Write(byteH);
            bytesWritten += 1;
            streamWrite.Write(pal);
            bytesWritten += 1;
                
        }
        Debug.Log("written " + bytesWritten + " bytes. Particle Count " + particleData.Count);
    }

    /// <summary>
    /// Writes a Windows batch file of copy commands built from the question CSV. Running it copies
    /// the used .vox models into Assets/Resources renamed to .bytes, a form Resources.Load returns
    /// as a TextAsset. If the CSV is missing at the first location, a second set of paths is used.
    /// </summary>
    public  void MakeXCopyBatchFile()
    {
        string csv = @"C:\Users\devuser\Dropbox\CelebritySquares\Questions\CelebQuestionsV3.csv";
        string bat = @"C:\Users\devuser\Dropbox\CelebritySquares\Questions\copyusedfilesV3.bat";
        string destDir = Application.dataPath+"\\Resources\\";
        string [] srcDir = {@"C:\Users\devuser\Dropbox\Draredex\MagicaVoxel\vox\celebs\",@"C:\Users\devuser\Dropbox\Draredex\MagicaVoxel\vox\celebsV2\",@"C:\Users\devuser\Dropbox\Draredex\MagicaVoxel\vox\OSCARS\"};
        string userDir = @"C:\Users\devuser\";
        if (!File.Exists(csv))
        {
             csv = @"C:\Users\devuser2\Dropbox\CelebritySquares\Questions\CelebQuestionsV3.csv";
             bat = @"C:\Users\devuser2\Dropbox\CelebritySquares\Questions\copyusedfilesV3.bat";
             srcDir[0] = @"C:\Users\devuser2\Dropbox\Draredex\MagicaVoxel\vox\celebs\";
             srcDir[1] = @"C:\Users\devuser2\Dropbox\Draredex\MagicaVoxel\vox\celebsV2\";
             srcDir[2] = @"C:\Users\devuser2\Dropbox\Draredex\MagicaVoxel\vox\OSCARS\";
             userDir = @"C:\Users\devuser2\";
        }
        
        // Application.dataPath uses forward slashes, which are turned into backslashes for the
        // batch commands.
        destDir = destDir.Replace("/", "\\");
        StreamReader LoadStreamReader = new StreamReader(csv, System.Text.Encoding.Default);
        using StreamWriter MakeStreamWriter = new StreamWriter(bat);
        if (LoadStreamReader == null || MakeStreamWriter == null)
        {
            Debug.LogError("READER OR WRITER FAILED");
            return;
        }
        // The delete command is written as a remark, so running the batch does not clear the
        // destination.
        MakeStreamWriter.WriteLine("rem del /q " + destDir + "*.*\n\n");
     
        MakeStreamWriter.WriteLine("\n");            
        // Lists the current directory into filelist.txt and copies that list into the project,
        // followed by the question, round and topic CSVs and the logo models.
        MakeStreamWriter.WriteLine( @"dir /b/l/od /a-d >filelist.txt");
        MakeStreamWriter.WriteLine("copy /Y filelist.txt " + destDir  );
        MakeStreamWriter.WriteLine("\n");  
        MakeStreamWriter.WriteLine("copy /Y " + userDir + @"Dropbox\CelebritySquares\Questions\CelebQuestionsV3.csv " + destDir + "*.*");
        MakeStreamWriter.WriteLine("copy /Y " + userDir + @"Dropbox\CelebritySquares\Questions\CelebRoundsV3.csv " + destDir + "*.*\n\n");
       
        MakeStreamWriter.WriteLine("copy /Y " + userDir + @"Dropbox\CelebritySquares\Questions\TopicsV3.csv " + destDir + "*.*\n\n");
        MakeStreamWriter.WriteLine("\n");
        MakeStreamWriter.WriteLine("\n");
        
        MakeStreamWriter.WriteLine("copy /Y " + srcDir[0] + @"!GuessyStarsLogo-400.vox " + destDir + "*.bytes\n");
        MakeStreamWriter.WriteLine("copy /Y " + srcDir[0] + @"GuessyStarsLogoSmall.vox " + destDir + "*.bytes\n");
        MakeStreamWriter.WriteLine("copy /Y " + srcDir[0] + @"GuessyStarsLogoSmall-200.vox " + destDir + "*.bytes\n");  

        string line;
        using (StreamReader sr = LoadStreamReader)
        {
            while ((line = LoadStreamReader.ReadLine()) != null)
            {
                string[] parts = line.Split(',');
                string src = srcDir[0];
                string qID = parts[0];
                if (qID.Length == 0 || parts.Length < 2)
                {
                   Debug.LogError("WHOOPS LINE ERROR");
                   continue;
                }
                char loadSelector = qID[0];
                Debug.Log("QUESTION ID " + qID + " : " + loadSelector);
                // The first character of the question ID picks the source folder: '2' the second,
                // '3' the third, anything else the first.
                if (loadSelector == '2')
                    src = srcDir[1];
                if (loadSelector == '3')
                    src = srcDir[2];

                string voxelList = parts[1];
                // Voxel names are split on both '|' and '#', so clue entries such as "a|#b" yield
                // a and b alike.
                string [] voxels = voxelList.Split(new char [] {'|','#'},StringSplitOptions.RemoveEmptyEntries);
                for (int loop = 0; loop < voxels.Length; loop++)
                {
                    
                    // For example, name hat from a question whose ID starts with 2 becomes copy /Y
                    // <second folder>hat.vox <dest>hat.bytes.
                    string batLine = "copy /Y " + src + voxels[loop] + ".vox " + destDir + voxels[loop] + ".bytes\n";
                    Debug.Log(batLine);
                    MakeStreamWriter.WriteLine(batLine);                   
                }
            }           
        }
        Debug.Log("DONE!!! Path is " + bat);
        Debug.Log("Run the batch file to copy the used assets to the project");
        Debug.Log("Regenerate the card icon images with the second button here!");
        Debug.Log("Make sure they are all in the cardbundle bundle!!!");
        Debug.Log("Rebuild the card bundles from the editor");
        Debug.Log("Push to ftp using filezilla");
        Debug.Log("Use filezilla to change the version number to ensure download");
        MakeStreamWriter.WriteLine("\n");
        MakeStreamWriter.WriteLine("\n");
        MakeStreamWriter.WriteLine("pause");
        MakeStreamWriter.WriteLine("\n");
        LoadStreamReader.Close();
        MakeStreamWriter.Close();
               
    }




    
}
