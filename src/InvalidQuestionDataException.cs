/*
 * Exception thrown when raw question data cannot become a question. It keeps the offending raw
 * text in QuestionData so a handler can report the exact cell or joined row. The message is either
 * given by the caller or built from that value.
 */
using System;

public class InvalidQuestionDataException : Exception
{
    private string m_data;

    protected InvalidQuestionDataException()
    { }

    public InvalidQuestionDataException(string value)
        : base( string.Format("Invalid question data => {0}", value)  )
    {
        m_data = value;
    }

    public InvalidQuestionDataException( string value, string message)
        : base(message)
    {
        m_data = value;
    }

    public InvalidQuestionDataException(string value, string message, Exception innerException)
        : base(message, innerException)
    {
        m_data = value;
    }

    /// <summary>
    /// This constructor does not restore m_data, so QuestionData is null on an instance built
    /// through it.
    /// </summary>
    protected InvalidQuestionDataException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    { }

    public string QuestionData { get { return m_data; } }
}
