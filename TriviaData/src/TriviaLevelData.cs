namespace TriviaData {
    /// <summary>
    /// Holds one level's title and questions. The default constructor gives placeholder text and an
    /// empty question array.
    /// </summary>
    public class TriviaLevelData {
        /// <summary>
        /// Private field for this level's title.
        /// </summary>
        private string _title;

        /// <summary>
        /// Private field for this level's questions.
        /// </summary>
        private QuestionData[] _questions;

        /// <summary>
        /// Default constructor. Just calls the other constructor.
        /// </summary>
        public TriviaLevelData() : this("NO TITLE", new QuestionData[] { }) {
            // This space left intentionally blank
        }

        /// <summary>
        /// "Full" constructor. Takes two paramaters: A string
        /// for the title, and an array of QuestionData objects.
        /// </summary>
        public TriviaLevelData(string title, QuestionData[] questions) {
            Title = title;
            // A null array is accepted here and through the setter. QuestionCount treats null as
            // zero questions.
            Questions = questions;
        }

        /// <summary>
        /// The title of this level.
        /// </summary>
        public string Title {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// The questions on this level.
        /// </summary>
        public QuestionData[] Questions {
            get { return _questions ; }
            set { _questions = value; }
        }

        /// <summary>
        /// The number of questions held in this dataset.
        /// </summary>
        public int QuestionCount {
            get {
                // A null check guards against Questions being set to null, so callers always get a
                // count and not an exception.
                if (Questions != null)
                    return Questions.Length;
                else
                    return 0;
            }
        }

        /// <summary>
        /// The total number of points available by answering all
        /// questions correctly. Calculated by multiplying the number
        /// of questions by 12.
        /// </summary>
        public int TotalPoints {
            // This uses a fixed 12 per question and does not read any answer's Points value. For
            // example, 5 questions give 5 * 12 = 60, and a null or empty question array gives 0.
            get { return QuestionCount * 12; }
        }

    }
}
