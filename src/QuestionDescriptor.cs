/*
 * Parses one CSV row into a question: internal ID, theme, statement and four answers, in that
 * column order. Any bad cell makes it throw InvalidQuestionDataException carrying that cell. The
 * copy constructor gives each copy its own answer list. Equality and hashing use only QuestionID,
 * which the caller assigns, so two descriptors with the same ID count as one key in the manager's
 * dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QuestionDescriptor
{
    /// <summary>
    /// Read from the first CSV column; it is separate from QuestionID, which the caller passes in.
    /// </summary>
    public int m_internalID;

    public int QuestionID { get; private set; }
    public QuestionTheme Theme { get; private set; }

    public string Statement { get; private set; }
    private List<string> m_answers;
    /// <summary>
    /// Builds a new array on each call, so callers cannot change the stored answers.
    /// </summary>
    public string[] Answers { get { return m_answers.ToArray(); } }
    public int AnswersCount { get { return m_answers.Count; } }

    /// <summary>
    /// -1 means no correct answer is set. CorrectAnswer returns an empty string for any index
    /// outside the list.
    /// </summary>
    private int m_correctIndex = -1;
    public string CorrectAnswer
    {
        get { return (m_correctIndex < m_answers.Count && m_correctIndex >= 0) ? m_answers[m_correctIndex] : "";  }
    }
    public bool IsValid
    {
        get
        {
            // Requires a theme other than NONE, a non-empty statement, at least two answers and an
            // in-range correct index.
            return Theme != QuestionTheme.NONE && !string.IsNullOrEmpty(Statement) 
                && AnswersCount > 1 && m_correctIndex >= 0 && m_correctIndex < AnswersCount;
        }
    }

    public QuestionDescriptor(QuestionDescriptor copy)
    {
        m_internalID = copy.m_internalID;
        QuestionID = copy.QuestionID;
        Theme = copy.Theme;
        Statement = copy.Statement;
        m_answers = new List<string>(copy.m_answers);
        m_correctIndex = copy.m_correctIndex;
    }

    public QuestionDescriptor(int ID, string[] valuesFromCSV)
    {
        // At least CSV_COLUMNS cells are needed; any cells beyond the first seven are ignored.
        if (valuesFromCSV.Length < QuestionManager.CSV_COLUMNS)
        {
            string message = string.Format("Trying to construct a QuestionDescriptor with incomplete data : got {0} columns, need {1}.", 
                                           valuesFromCSV.Length, QuestionManager.CSV_COLUMNS);
            // Joins the cells with commas for the exception data; for example, cells "4" and "x"
            // become "4,x".
            string stringifiedArray = string.Empty;
            string comma = string.Empty;
            foreach (var cell in valuesFromCSV)
            {
                stringifiedArray += comma + cell;
                comma = ",";
            }
            throw new InvalidQuestionDataException(stringifiedArray, message);
        }

        QuestionID = ID;

        // Internal ID
        int current = 0;
        if (!int.TryParse(valuesFromCSV[current], out m_internalID))
        {
            string message = string.Format("Trying to construct a QuestionDescriptor with an invalid internal ID in the data set (#{0}).", valuesFromCSV[0]);
            throw new InvalidQuestionDataException(valuesFromCSV[current], message);
        }
        current++;

        // Theme
        Theme = QuestionTheme.NONE;
        System.Type themeType = typeof(QuestionTheme);
        var allThemes = System.Enum.GetValues(themeType) as QuestionTheme[];
        foreach (var theme in allThemes)
        {
            // Matches enum member names ignoring case. A cell naming NONE is accepted here but
            // rejected just below, as is any unmatched cell.
            bool isOurTheme = string.Equals(valuesFromCSV[current], System.Enum.GetName(themeType, theme), System.StringComparison.OrdinalIgnoreCase);
            if (isOurTheme)
            {
                Theme = theme;
                break;
            }
        }

        if(Theme == QuestionTheme.NONE)
        {
            string message = string.Format("Trying to construct a QuestionDescriptor with an invalid theme in the data set (#{0}).", valuesFromCSV[0]);
            throw new InvalidQuestionDataException(valuesFromCSV[current], message);
        }
        current++;

        // Statement
        Statement = string.Empty;
        // Only null or empty is rejected; a whitespace-only statement is kept untrimmed.
        if(string.IsNullOrEmpty(valuesFromCSV[current]))
        {
            string message = string.Format("Trying to construct a QuestionDescriptor with an empty statement in the data set (#{0}).", valuesFromCSV[0]);
            throw new InvalidQuestionDataException(valuesFromCSV[current], message);
        }
        Statement = valuesFromCSV[current];
        current++;

        // Answers
        m_answers = new List<string>(4);
        for (int i = 0; i < 4; i++)
        {
            // Answers come from columns 3 to 6. A whitespace-only answer passes the empty check
            // and is stored as an empty string after Trim.
            string answer = valuesFromCSV[current + i];
            if (string.IsNullOrEmpty(answer))
            {
                string message = string.Format("Trying to construct a QuestionDescriptor with an ill-formated answer in the data set (#{0}).", valuesFromCSV[0]);
                throw new InvalidQuestionDataException(valuesFromCSV[current + i], message);
            }
            m_answers.Add( answer.Trim() );
        }

        // Correct answer at last index with default setting.
        m_correctIndex = 3;
    }

    public override string ToString()
    {
        string template = string.Empty;
        List<System.Object> data = new List<object>();

        // Placeholders are numbered in order. With four answers, {0} is the ID, {1} the theme, {2}
        // the statement, {3} to {6} the answers and {7} the correct-answer line.
        template += "Question #{0}\n";
        data.Add(QuestionID);

        template += "[{1}] {2}\n";
        data.Add(Theme);
        data.Add(Statement);

        int dataID = 3;

        if(m_answers != null)
        {
            int number = 1;
            foreach (string ans in m_answers)
            {
                template += "{" + dataID++ + "}"; 
                data.Add( string.Format("{0} - {1}\n", number++, ans) );
            }
        }

        // The correct-answer line is left out when no index is set.
        if(m_correctIndex >= 0)
        {
            string correct = string.Format("Correct answer is {0} (#{1})", CorrectAnswer, m_correctIndex);
            template += "{" + dataID++ + "}";
            data.Add(correct);
        }

        return string.Format(template, data.ToArray());
    }

    public override bool Equals (object obj)
    {
       if (obj == null)
	        return false;
		return Equals (obj as QuestionDescriptor);
    }

    public bool Equals(QuestionDescriptor desc)
    {
        if (desc == null)
            return false;
        // Two descriptors with the same ID but different text compare equal.
        return QuestionID == desc.QuestionID;
    }

	public override int GetHashCode ()
	{
        // Hashes only the ID, matching Equals, so descriptors work as keys in m_questionsPlaced.
        return QuestionID.GetHashCode();
	}
}
