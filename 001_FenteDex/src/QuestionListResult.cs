/*
 * Holds a list of asked questions, each with its answer, account, role, server and ask and answer
 * times, plus a cookie and an integer result.
 */
using System.Collections.Generic;

public class QuestionListResult
{
    public class question
    {
        public int questionTypeId;
        public string typeOptionId;
        public string gameAccount;
        public string gameRole;
        public string gameServer;
        public string questionText;
        public string answerText;
        public string askTime;
        public string answerTime;
    }

    public string cookie;
    public int result;
    public List<question> questions;
}
