/*
 * Singleton that loads question CSVs for the active language, falling back to the default
 * language. Each valid row becomes a descriptor with a sequential ID and is grouped by theme.
 * Random requests return new Question copies, preferring descriptors handed out least often.
 * m_questionsPlaced is never cleared here, and descriptors compare by ID, so counts carry over to
 * reloaded descriptors with the same ID. ExecuteInEditMode makes OnEnable load in the editor as
 * well; questions must be loaded before any GetRandom call can return one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using TELVOVIO;
using TELVOVIO.Engine;
using CasualUtilities;

[ExecuteInEditMode]
[Manager]
public class QuestionManager : Singleton<QuestionManager>
{
    /// <summary>
    /// Seven columns: internal ID, theme, statement and four answers. Both this class and
    /// QuestionDescriptor check this count.
    /// </summary>
    public const int CSV_COLUMNS = 7;
    [Serializable]
    public struct CSVByLanguage
    {
        public string Language;
        public TextAsset File;
    }
    
    public QuestionUI UI;
    public SpecialResultUI SpecialUI;

    [NonSerialized]
    private bool m_filesLoaded = false;

    /// <summary>
    /// Several entries may share one language; all of them load, in list order.
    /// </summary>
    public List<CSVByLanguage> m_questionsFiles = new List<CSVByLanguage>();
    /// <summary>
    /// Keys run from 1 to the number of accepted rows, in load order.
    /// </summary>
    private Dictionary<int, QuestionDescriptor> m_questions = new Dictionary<int, QuestionDescriptor>();
    private Dictionary<QuestionTheme, List<QuestionDescriptor>> m_questionsByTheme = new Dictionary<QuestionTheme, List<QuestionDescriptor>>();
    /// <summary>
    /// Counts how many Questions were built from each descriptor.
    /// </summary>
    private Dictionary<QuestionDescriptor, int> m_questionsPlaced = new Dictionary<QuestionDescriptor, int>();

    [Space(10f)]
    public int CheckID;

    public void OnEnable()
    {
        if (!m_filesLoaded)
            LoadQuestions();
        
        if (UI == null)
        {}

        if (SpecialUI == null)
        { }
    }

    public void LoadQuestions()
    {
        // With no files listed, nothing loads and the dictionaries stay as they are.
        if (m_filesLoaded || m_questionsFiles.Count <= 0)
            return;

        string defaultLang = Application.systemLanguage.ToString();
        string currentLang;
        if (LocalizationManager.Instance != null)
        {
            defaultLang = LocalizationManager.Instance.DefaultLanguage.ToString();
            currentLang = LocalizationManager.Instance.Language;
        }
        else
        {
            currentLang = Application.systemLanguage.ToString();
        }

        List<TextAsset> csvFiles = new List<TextAsset>();
        // Example: current language "French" with no entry and default "English" loads the English
        // files. If neither language has an entry, nothing loads.
        if (HasLanguage(currentLang))
        {
            csvFiles = GetFilesByLanguage(currentLang);
            LoadCSVFiles(csvFiles);
        }
        else if (HasLanguage(defaultLang))
        {
            csvFiles = GetFilesByLanguage(defaultLang);
            LoadCSVFiles(csvFiles);
        }
    }

    public void LoadCSVFiles(List<TextAsset> files)
    {
        for (int i = 0; i < files.Count; i++)
        {
            // Only index 0 replaces existing data. If the first file is null, the next file
            // appends to whatever was already loaded.
            if (files[i] != null)
                LoadCSV(files[i], append: i != 0);
        }
    }

    private void LoadCSV(TextAsset asset, bool append = false)
    {
        if (asset == null)
            return;

        // Convert the asset text to a byte reader
        ByteReader reader = new ByteReader(asset);
        // Parse the entire file 1 line at a time.
        BetterList<string> values = reader.ReadCSV();

        // The first row read is the header. A header without exactly seven cells skips the whole
        // file before any clearing, so earlier questions stay.
        if(values.size != QuestionManager.CSV_COLUMNS)
        {
            string message = string.Format("Invalid CSV file, there must be {0} columns in a question-defining CSV.", QuestionManager.CSV_COLUMNS);
            return;
        }

        if(!append)
        {
            m_questions.Clear();
            m_questionsByTheme.Clear();
        }

        int initialQuestionsCount = m_questions.Count;

        // Assume first row is header
       
        values = reader.ReadCSV();
        // ReadCSV returns null at end of file, which ends the loop.
        while(values != null)
        {
            AddCSV(values);
            values = reader.ReadCSV();
        }

        // The grouping is rebuilt from all descriptors. The Contains check keeps descriptors from
        // earlier appended files from being added twice.
        foreach (var desc in m_questions.Values)
        {
            if(!m_questionsByTheme.ContainsKey(desc.Theme))
            {
                m_questionsByTheme.Add(desc.Theme, new List<QuestionDescriptor>());
                m_questionsByTheme[desc.Theme].Add(desc);
            }
            else if(!m_questionsByTheme[desc.Theme].Contains(desc))
            {
                m_questionsByTheme[desc.Theme].Add(desc);
            }        
        }
    }

    private void AddCSV(BetterList<string> values)
    {
        // Rows with the wrong cell count are logged and skipped.
        if( values.size != QuestionManager.CSV_COLUMNS ) 
        {
            string message = string.Format("Trying to add a question with invalid data : got {0} columns, need {1}.\n",
                                            values.size, QuestionManager.CSV_COLUMNS);
            foreach (var item in values)
            {
                message += item + " | ";
            }
            LogExtension.DevLog(message, LogExtension.Severity.ERROR);
            return;
        }

        string[] array = new string[values.size];
        for (int i = 0; i < values.size; i++)
        {
            array[i] = values[i];
        }

        try
        {
            // The ID is count + 1, so IDs stay contiguous. For example, with 3 loaded, the next
            // valid row gets 4, and a rejected row uses no ID. After a clear, IDs restart at 1.
            int questionID = m_questions.Count + 1;
            QuestionDescriptor newDescriptor = new QuestionDescriptor(questionID, array);
            m_questions.Add(questionID, newDescriptor);
        }
        catch (Exception e)
        {
            // Parse failures are only logged, so one bad row does not stop the rest of the file.
            LogExtension.DevLog(e.Message, LogExtension.Severity.ERROR);
        }
    }

    // Not ideal, because it takes a base descriptor rather than a final question descriptor, 
    // but will hopefully work. It doesn't cloack the base to the final question, just
    // pick a descriptor at random amongst the unique ones of one theme. The exclusion list, on 
    // the other hand, uses final questions for ease of filtering.
    private QuestionDescriptor GetRandomDescriptorByTheme(QuestionTheme theme, List<Question> exclusionList = null)
    {
        // A theme with no loaded questions yields null.
        if (!m_questionsByTheme.ContainsKey(theme))
            return null;

        QuestionDescriptor desc = null;

        // Try to select unused descriptors
        List<QuestionDescriptor> available = m_questionsByTheme[theme].Where(d => !m_questionsPlaced.ContainsKey(d)).ToList();

        // Only when every descriptor of the theme has been handed out at least once.
        if(available == null || available.Count <= 0)
        {
            // If none remains, select least thrown descriptor by dictionary comparison
            int minOccurences = (from pair in m_questionsPlaced
                                select pair.Key.Theme != theme ? int.MaxValue : pair.Value).Min();
            
            // And then pick any with equal minimum occurances (there can be many, which means we are mixing the questions up pretty well)
            available = (from descriptor in m_questionsByTheme[theme]
                         where m_questionsPlaced[descriptor] <= minOccurences
                         select descriptor).ToList();
        }
           

        // Keep trying to find a unique
        int tryLoop = 0;
        // Each try picks a random element and retries while it is in the exclusion list, compared
        // by descriptor ID. After 1000 tries an excluded descriptor is returned anyway.
        do
        {
            desc = CasualUtilities.Randomizer.GetRandomElementFromCollection(available);
            ++tryLoop;
        } 
        while (desc != null && exclusionList != null && exclusionList.Any(q => q.Equals(desc)) && tryLoop < 1000);
        
       
        return desc;
    }

    public Question GetRandomQuestionByTheme(QuestionTheme theme, List<Question> exclusionList = null)
    {
        QuestionDescriptor desc = GetRandomDescriptorByTheme(theme, exclusionList);
        Question q = null;
        if(desc != null)
        {
            // Each call builds a new Question, so the cached descriptor's state is never changed.
            q = new Question(desc);

            // The count rises even when the chosen descriptor was in the exclusion list.
            if(!m_questionsPlaced.ContainsKey(desc))
                m_questionsPlaced.Add(desc, 1);
            else
                m_questionsPlaced[desc]++;
        }
        return q;
    }

    public Question GetRandomQuestion()
    {
        // The theme is chosen once, and all retries use that same theme with no exclusion list.
        QuestionTheme theme = GetRandomTheme();
        int tryNumber = 0;
        Question q = null;
        do
        {
            q = GetRandomQuestionByTheme(theme);
            ++tryNumber;
        }
        while (q == null && tryNumber < 1000);
        return q;
    }

    public QuestionTheme GetRandomTheme(List<QuestionTheme> exclude = null)
    {
        List<QuestionTheme> availableThemes = m_questionsByTheme.Keys.ToList();
        // NONE is removed so it is never offered as a theme.
        availableThemes.Remove(QuestionTheme.NONE);

        if(exclude != null && exclude.Count > 0)
        {
            availableThemes = availableThemes.Except(exclude).ToList();
        }

        // If the exclusions remove every theme, they are ignored. Example: themes {A, B} with both
        // excluded still picks from {A, B}.
        if(availableThemes.Count <= 0)
        {
            availableThemes = m_questionsByTheme.Keys.ToList();
            availableThemes.Remove(QuestionTheme.NONE);
        }

        return CasualUtilities.Randomizer.GetRandomElementFromCollection(availableThemes);
    }
    public bool HasLanguage(string lang)
    {
        // Matching is exact and case-sensitive. A missing language yields a default struct with a
        // null File. Only the first matching entry is checked, so a null file there hides later
        // files.
        CSVByLanguage found = m_questionsFiles.FirstOrDefault(csv => csv.Language == lang);
        return found.File != null;
    }

    private List<TextAsset> GetFilesByLanguage(string lang)
    {
        List<TextAsset> csv = new List<TextAsset>();
        // Null files are kept in the result; LoadCSVFiles skips them.
        List<CSVByLanguage> filesFound = m_questionsFiles.Where(entry => entry.Language == lang).ToList();

        if (filesFound.Count > 0)
        {
            foreach (var file in filesFound)
            {
                csv.Add(file.File);
            }
        }
        
        return csv;
    }

    public void CheckDebugQuestion()
    {
        foreach (var question in m_questions.Values)
        {
            if (question.m_internalID == CheckID)
            {
            }
        }
    }
}
