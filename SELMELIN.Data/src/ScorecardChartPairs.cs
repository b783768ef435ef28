namespace SELMELIN.Data
{
    /// <summary>
    /// A person id with the person read for it.
    /// </summary>
    public class fd<TKey, TPerson>
    {
        public TKey _id { get; set; }
        public TPerson _person { get; set; }

        public fd(TKey id, TPerson person)
        {
            _id = id;
            _person = person;
        }
    }

    /// <summary>
    /// A store id with the store read for it.
    /// </summary>
    public class fe<TKey, TStore>
    {
        public TKey _id { get; set; }
        public TStore _store { get; set; }

        public fe(TKey id, TStore store)
        {
            _id = id;
            _store = store;
        }
    }

    /// <summary>
    /// One slice of a scorecard chart, serialized as {label, value, color}.
    /// </summary>
    public class ff<TLabel, TValue, TColor>
    {
        public TLabel label { get; set; }
        public TValue value { get; set; }
        public TColor color { get; set; }

        public ff(TLabel label, TValue value, TColor color)
        {
            this.label = label;
            this.value = value;
            this.color = color;
        }
    }
}
