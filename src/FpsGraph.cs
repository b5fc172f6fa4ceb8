/*
 * Draws an on-screen FPS bar graph inside its own RectTransform. Start splits the width into a
 * colour legend column, an average bar and NumBars history bars. Each frame records the frame rate
 * into a ring buffer, then redraws the bars oldest to newest with heights relative to MaxFps and
 * colours from the matching section. The average bar shows the mean of the buffer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A colour band that starts at minimumFps and runs up to the next section's minimum; the legend
/// and selectColor both expect sections in ascending order.
/// </summary>
[System.Serializable]
public struct BarSection {
	public float minimumFps;
	public Color color;

	public BarSection(float min, Color color) {
		this.minimumFps = min;
		this.color = color;
	}
}

public class FpsGraph : MonoBehaviour {
	public GameObject FpsBarPrefab;

	private GameObject[] bars;
	private GameObject average;

	private Image[] images;

	[Range(1,600)]
	public int NumBars = 60;
	public float MaxFps = 60;
	public float RelativeLegendWidth = 2;
	public float RelativeAverageWidth = 0.5f;
	public BarSection[] sections = new BarSection[] {
		new BarSection(0,				new Color(0.5f, 0,		1,		0.5f)),
		new BarSection( 15,	new Color(1,		0,		0,		0.5f)),
		new BarSection(	30,	new Color(1,		0.5f,	0,		0.5f)),
		new BarSection(	50,	new Color(1, 		1,		0,		0.5f)),
		new BarSection(	58,	new Color(0,		1,		0,		0.5f)),
	};
	public Color averageColor = new Color(1,1,1,0.5f);

	private float[] fps;
	private int fpsIndex = 0;

	private float BarWidth = 0;
	private float Height = 0;
	private float BarMinX = 0;
	private float BarMinY = 0;

	private GameObject createBar(float x, float y, float width, float height) {
		var bar = GameObject.Instantiate(FpsBarPrefab);
		bar.transform.SetParent(this.gameObject.transform, false);
		RectTransform barRect = (RectTransform)bar.transform;
		barRect.sizeDelta = new Vector2(width, height);
		barRect.localPosition = new Vector3(x, y, 0);
		return bar;
	}

	private void buildBars() {
		// Destroys the old bars when the count changes so that rebuilt bars do not pile up.
		if (bars != null) {
			foreach (var bar in bars) {
				Destroy(bar);
			}
		}
		bars = new GameObject[NumBars];
		images = new Image[NumBars];
		for (int i = 0; i < NumBars; i++) {
			// Bars sit at i + 0.5 bar widths, to the right of the legend and average columns.
			var bar = createBar(BarMinX + BarWidth * (i + 0.5f), BarMinY, BarWidth, Height);
			bars[i] = bar;
			images[i] = bar.GetComponent<Image>();
		}
	}

	// Use this for initialization
	void Start () {
		RectTransform rect = (RectTransform)this.transform;
		var MinX = rect.rect.xMin;
		var Width = rect.rect.width;
		// For example, width 630 with 60 bars, legend 2 and average 0.5 gives a BarWidth of 630 /
		// 62.5 = 10.08, a legend 20.16 wide and an average bar 5.04 wide.
		BarWidth = Width / (NumBars + RelativeLegendWidth + RelativeAverageWidth);
		var LegendWidth = BarWidth * RelativeLegendWidth;
		var tAverageWidth = BarWidth * RelativeAverageWidth;
		BarMinX = rect.rect.xMin + LegendWidth + tAverageWidth;
		BarMinY = rect.rect.yMin;
		Height = rect.rect.height;


		fps = new float[NumBars];

		buildBars();

		for (int i = 0; i < sections.Length; i++) {
			BarSection section = sections[i];
			float sectionMin = section.minimumFps;
			// The last section ends at MaxFps, so a section starting at 58 with MaxFps 60 fills
			// 2/60 of the height.
			float sectionMax = i != sections.Length - 1 ? sections[i + 1].minimumFps : MaxFps;
			float sectionDiff = sectionMax - sectionMin;
			var legendSection = createBar(MinX + LegendWidth * 0.5f, BarMinY + sectionMin / MaxFps * Height, LegendWidth, (sectionDiff / MaxFps) * Height);
			legendSection.GetComponent<Image>().color = section.color;
		}

		average = createBar(MinX + LegendWidth + tAverageWidth * 0.5f, BarMinY, tAverageWidth, Height);
		average.GetComponent<Image>().color = averageColor;
	}

	/// <summary>
	/// Scans from the highest section down and returns the first whose minimum is at or below val,
	/// so 45 fps skips 58 and 50 and picks the 30 section. Index 0 is never tested and serves as
	/// the fallback.
	/// </summary>
	Color selectColor(float val) {
		for (int i = 0; i < sections.Length - 1; i++) {
			BarSection section = sections[sections.Length - i - 1];
			if (val >= section.minimumFps) {
				return section.color;
			}
		}
		return sections[0].color;
	}
	
	// Update is called once per frame
	void Update () {
		// Rebuilds the history when NumBars changes at runtime; BarWidth is not recomputed here.
		if (fps.Length != NumBars) {
			fps = new float[NumBars];
			fpsIndex = 0;
			buildBars();
		}

		// Caps each value at MaxFps: a frame of 1/120 s with MaxFps 60 stores 60, and a 0.05 s
		// frame stores 20.
		fps[fpsIndex] = Time.unscaledDeltaTime >= 1f / MaxFps ? 1 / Time.unscaledDeltaTime : MaxFps;
		fpsIndex = (fpsIndex + 1) % fps.Length;

		var average = 0.0f;
		for (int i = 0; i < NumBars; i++) {
			// Starting from fpsIndex makes bar 0 the oldest sample and the last bar the newest.
			var val = fps[(i + fpsIndex) % NumBars];
			(this.bars[i].transform as RectTransform).sizeDelta = new Vector2(BarWidth, val / MaxFps * Height);
			this.images[i].color = selectColor(val);
			average += val;
		}
		var averageBar = this.average.transform as RectTransform;
		// The mean of the stored values, scaled to the graph height.
		averageBar.sizeDelta = new Vector2(averageBar.sizeDelta.x, average / NumBars / MaxFps * Height);
	}
}
