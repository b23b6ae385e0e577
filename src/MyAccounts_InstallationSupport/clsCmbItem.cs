namespace MyAccounts_InstallationSupport
{
    /// <summary>
    /// One item of the combo-box lists: the value read back through ValueMember and the text a bound ComboBox shows.
    /// </summary>
    public class clsCmbItem
    {
        public clsCmbItem(string ValueMember, string DisplayMember)
        {
            this.ValueMember = ValueMember;
            this.DisplayMember = DisplayMember;
        }

        public string ValueMember { get; set; }

        public string DisplayMember { get; set; }

        public override string ToString()
        {
            return DisplayMember;
        }
    }
}
