namespace DrataRa.Enums
{
    /// <summary>Use to set localized descriptions of enums</summary>
    /// <typeparam name="T">Enum type</typeparam>
    public class EnumObject<T> where T : struct
    {
        public EnumObject(T enumElement)
        {
            EnumElement = enumElement;
        }

        public T EnumElement { get; set; }

        public string LocalizedDescription { get; set; }

        public EnumObject<T> Clone()
        {
            return (EnumObject<T>) MemberwiseClone();
        }
    }
}
