// Stands in for Aspose.Email.Tools.Search (paid, not to be had here): a query is a list of tests on a MapiMessage,
// evaluated by the stand-in PST store.
using System;
using System.Collections.Generic;
using Aspose.Email.Mapi;

namespace Aspose.Email.Tools.Search
{
    public class MailQuery
    {
        internal readonly List<Func<MapiMessage, bool>> Criteria = new List<Func<MapiMessage, bool>>();
        internal bool Matches(MapiMessage m) => Criteria.TrueForAll(c => c(m));
    }

    public class MailQueryBuilder
    {
        readonly MailQuery query = new MailQuery();
        internal void Add(Func<MapiMessage, bool> test) => query.Criteria.Add(test);
        public StringComparisonField From => Field(m => m.SenderName + " " + m.SenderEmailAddress);
        public StringComparisonField To => Field(m => Who(m, MapiRecipientType.MAPI_TO));
        public StringComparisonField Cc => Field(m => Who(m, MapiRecipientType.MAPI_CC));
        public StringComparisonField Bcc => Field(m => Who(m, MapiRecipientType.MAPI_BCC));
        public StringComparisonField Subject => Field(m => m.Subject);
        public StringComparisonField Body => Field(m => m.Body);
        public DateComparisonField SentDate => new DateComparisonField(this);
        public MailQuery GetQuery() => query;
        StringComparisonField Field(Func<MapiMessage, string> get) => new StringComparisonField(this, get);
        static string Who(MapiMessage m, MapiRecipientType type)
        {
            var s = new List<string>();
            foreach (var r in m.Recipients) if (r.RecipientType == type) s.Add(r.DisplayName + " " + r.EmailAddress);
            return string.Join(";", s);
        }
    }

    public class StringComparisonField
    {
        readonly MailQueryBuilder owner; readonly Func<MapiMessage, string> get;
        internal StringComparisonField(MailQueryBuilder owner, Func<MapiMessage, string> get) { this.owner = owner; this.get = get; }
        public void Contains(string value, bool ignoreCase) => owner.Add(m => (get(m) ?? "").IndexOf(value ?? "",
            ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0);
    }

    public class DateComparisonField
    {
        readonly MailQueryBuilder owner;
        internal DateComparisonField(MailQueryBuilder owner) { this.owner = owner; }
        public void Before(DateTime date) => owner.Add(m => m.DeliveryTime < date);
        public void Greater(DateTime date) => owner.Add(m => m.DeliveryTime > date);
    }
}
