namespace TriviaData {
    /// <summary>
    /// One answer choice and the points it awards. The default constructor gives placeholder text
    /// and 12 points.
    /// </summary>
    public class AnswerData {
        /// <summary>
        /// Private field for the text of the answer.
        /// </summary>
        private string _answerText;

        /// <summary>
        /// Private field for number of points received
        /// on correct answer.
        /// </summary>
        private int _points;

        /// <summary>
        /// The text of the answer.
        /// </summary>
        public string AnswerText {
            get { return _answerText; }
            set { _answerText = value; }
        }

        /// <summary>
        /// The number of points received for this answer.
        /// </summary>
        public int Points {
            get { return _points; }
            set { _points = value; }
        }

        /// <summary>
        /// Constructor requiring a string and an int, the answer text,
        /// and point value.
        /// </summary>
        public AnswerData(string answerText, int points) {
            AnswerText = answerText;
            // Any int is accepted, including zero and negative values. Nothing here checks the
            // value against the 12 per question used in TriviaLevelData.TotalPoints.
            Points = points;
        }

        /// <summary>
        /// Default constructor simply calls the other constructor.
        /// </summary>
        public AnswerData() : this("NO ANSWER TEXT", 12) {
            // This space left intentionally blank
        }
    }
}
