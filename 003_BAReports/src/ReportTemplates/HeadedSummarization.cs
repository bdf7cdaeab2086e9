namespace dalraRa.Reports.ReportTemplates
{
    /// <summary>
    /// Represent a derived summarzation variable with a header/category
    /// </summary>
    internal class HeadedSummarization
    {
        /// <summary>
        /// Both values are stored as given, without null checks, and never change after
        /// construction.
        /// </summary>
        private string summarization;
        private string header;


        /// <summary>
        /// Initializes a new instance of the <see cref="HeadedSummarization"/> class.
        /// </summary>
        /// <param name="summarization"> Summarization variable </param>
        /// <param name="header"> Header variable name </param>
        public HeadedSummarization(string summarization, string header)
        {
            this.summarization = summarization;
            this.header = header;
        }


        public string Summarization { get { return this.summarization; } }


        public string Header { get { return this.header; } }
    }
}
