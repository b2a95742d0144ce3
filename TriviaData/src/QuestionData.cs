namespace TriviaData {
    /// <summary>
    /// Holds one question and its answers. The default constructor gives placeholder text and an
    /// empty answer array, so PossibleAnswers starts out non-null and has a Length of zero.
    /// </summary>
    public class QuestionData {
        /// <summary>
        /// Private field that stores the text for this question.
        /// </summary>
        private string _questionText;

        /// <summary>
        /// Private field that stores the different answers
        /// for this question.
        /// </summary>
        private AnswerData[] _possibleAnswers;

        /// <summary>
        /// The text of the question.
        /// </summary>
        public string QuestionText {
            get { return _questionText; }
            set { _questionText = value; }
        }

        /// <summary>
        /// The possible answers for this question.
        /// </summary>
        public AnswerData[] PossibleAnswers {
            get { return _possibleAnswers; }
            set { _possibleAnswers = value; }
        }

        /// <summary>
        /// Default constructor, calls the other constructor.
        /// </summary>
        public QuestionData() : this("NO QUESTION TEXT", new AnswerData[] { }) {
            // This space left intentionally blank
        }

        /// <summary>
        /// Constructor for a question taking two parameters:
        /// The question text and an array of possible answers.
        /// </summary>
        public QuestionData(string qText, AnswerData[] answers) {
            QuestionText = qText;
            // The array reference is stored as given. Changes made later through the caller's
            // array show up here, and a null array is accepted.
            PossibleAnswers = answers;
        }
    }
}
