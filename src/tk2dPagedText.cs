/// <summary>
/// A webos- and iOS-like paging interface that will display blocks of text which can be scrolled between pages.  
/// </summary>
public class tk2dPagedText: UnityEngine.MonoBehaviour {
    /// <summary>
    /// The tk2dTextMesh that assists with this paged scrolling.  This will be auto-set if not manually assigned.
    /// </summary>
    public tk2dTextMesh textMesh;

    /// <summary>
    /// The total number of pages
    /// </summary>
    private int _numPages;

    /// <summary>
    /// The current page index (zero-indexed).  Set this to jump around between pages.
    /// </summary>
    private int _curPageIndex;

    /// <summary>
    /// A list of strings for each formatted page
    /// </summary>
    private System.Collections.Generic.List<string> formattedPages = new System.Collections.Generic.List<string>();

    /// <summary>
    /// The number of lines of text per page (not the number newlines)
    /// </summary>
    public int linesPerPage = 5;

    public event System.Action PageChanged;



    /// <summary>
    /// Falls back to a tk2dTextMesh on this GameObject when none was assigned.
    /// </summary>
    void Awake(){
        if (textMesh == null){
            Reset();
        }
    }

    void Reset(){
        textMesh = GetComponent<tk2dTextMesh>();
    }

    public void SetText(string newText){
        if (textMesh == null){
            UnityEngine.Debug.LogError("There is no tk2dTextMesh set");
            return;
        }

        // first wordwrap it by passing it through FormatText rule of tk2d
        string formattedText = textMesh.FormatText(newText);

        // then chop it into pages
        string[] lines = formattedText.Split(new string[]{"\n", "\r\n"},System.StringSplitOptions.None);

        this.formattedPages.Clear();
        
        for (int i = 0, len = lines.Length; i < len; i++){
            int curPageIndex = UnityEngine.Mathf.FloorToInt((float)i / linesPerPage);

            // i only grows, so at most one new page is needed per line.
            if (formattedPages.Count - 1 < curPageIndex){
                formattedPages.Add(string.Empty);
            }

            string curPageText = this.formattedPages[curPageIndex];

            // A blank line becomes "\n\n" only when the page already has text, so a blank line at
            // the top of a page adds nothing but still uses one of that page's linesPerPage slots.
            if (!string.IsNullOrEmpty(curPageText) && string.IsNullOrEmpty(lines[i])){
                // Convert single newline into \n\n so there's a clear space between the paragraphs
                curPageText += "\n\n";
            } else {
                curPageText += lines[i];
            }

            this.formattedPages[curPageIndex] = curPageText;
        }
        
        this._numPages = formattedPages.Count;

        // Start at page 0
        _curPageIndex = 0;

        this.RefreshPage();

        // This fires even when the page index was already 0, because the page text has been
        // replaced.
        this.OnPageChanged();
    }

    void RefreshPage(){
        if (this.formattedPages.Count > 0){
            textMesh.text = formattedPages[this._curPageIndex];
        }
    }
    
    /// <summary>
    /// Sets the text of the tk2dTextMesh after it's been properly broken into formattedPages.
    /// </summary>
    public string text {
        set {
            this.SetText(value);
        }
    }

    /// <summary>
    /// Get the total number of pages
    /// </summary>
    public int numPages {
        get {
            return this._numPages;
        }
    }

    /// <summary>
    /// The current page index (zero-indexed).  Set this to jump around between pages.
    /// </summary>
    public int curPageIndex {
        get {
            return this._curPageIndex;
        }
        set {
            // A repeated, negative or too-large index is ignored and raises no PageChanged. With
            // no pages, every value is ignored.
            if (value == this._curPageIndex || value < 0 || value >= this._numPages){
                return;
            }

            this._curPageIndex = value;

            this.RefreshPage();

            this.OnPageChanged();
        }
    }

    protected void OnPageChanged(){
        if (this.PageChanged != null){
            this.PageChanged();
        }
    }
}
