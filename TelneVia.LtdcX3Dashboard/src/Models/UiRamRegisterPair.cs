using System.Collections.Generic;
using TelviTia.Data;

namespace TelneVia.LtdcX3Dashboard.Models
{
    /// <summary>
    /// One RAM register of the chip: Register as edited in the program, beside RamRegister as last
    /// read from the chip.
    /// </summary>
    public class UiRamRegisterPair : BindableBase
    {
        public string Name { get; }

        private List<byte> register;
        public List<byte> Register
        {
            get => register;
            set => SetProperty(ref register, value);
        }

        private List<byte> ramRegister;
        public List<byte> RamRegister
        {
            get => ramRegister;
            set => SetProperty(ref ramRegister, value);
        }

        public UiRamRegisterPair(string name)
        {
            Name = name;
        }
    }
}
