/*
 * Holds registration and install details in a class marked [Serializable], with every value,
 * including day counts and the registered date, kept as a string.
 */
using System;
using System.Xml.Serialization;

namespace WeltaVex
{
    [Serializable]
    public class IxdeRoRegistry
    {



        public string Address { get; set; }
        public string Black { get; set; }
        public string CADProgram { get; set; }
        public string CompanyName { get; set; }
        public string DaysLeft { get; set; }
        public string Email { get; set; }
        public string Install { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public string Registered { get; set; }
        public string SerialKey { get; set; }
        public string Use { get; set; }
        public string UserName { get; set; }
        public string WindowsUserName { get; set; }
        public string RegisteredDate { get; set; }
        public string TotalDays { get; set; }

    }
}
