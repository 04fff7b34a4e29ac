/*
 * Stores money as a whole number of minor units with a numeric ISO 4217 currency code, and
 * converts it to decimal, double or text using a per-currency capacity. Arithmetic and comparisons
 * refuse to mix two different non-zero currency codes. Code 0 with amount 0 acts as an empty value
 * that addition and subtraction pass through. Equality compares both fields; hashing goes through
 * the text "isoCode|amount".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common
{
    /// <summary>
    /// Describes a money unit.
    /// </summary>
    [Serializable]
    public struct Money
    {
        /// <summary>
        /// Numeric ISO code; GetCurrencyCapacity rejects any value not listed in CurrencyCodes.
        /// </summary>
        [XmlElement]
        public int isoCode;
        /// <summary>
        /// Amount in minor units; for example, 12345 with a capacity of 100 means 123.45.
        /// </summary>
        [XmlElement]
        public long amount;
        public static bool operator ==(Money operand1, Money operand2)
        {
            // Compares the fields themselves; equal fields also give equal hashes.
            return operand1.isoCode == operand2.isoCode && operand1.amount == operand2.amount;
        }

        public static bool operator !=(Money operand1, Money operand2)
        {
            return !(operand1 == operand2);
        }

        /// <summary>
        /// Gives the number of minor units per major unit for each code. Every enum value needs an
        /// entry here, because a code that passes the IsDefined check is looked up in this table
        /// without a fallback.
        /// </summary>
        public static readonly Dictionary<CurrencyCodes, int> CurrencyCapacities = new Dictionary<CurrencyCodes, int>
        {
            {CurrencyCodes.NULL, 100},
            {CurrencyCodes.AED, 100},
            {CurrencyCodes.GBP, 100},
            {CurrencyCodes.EUR, 100},
            {CurrencyCodes.RUR, 100},
            {CurrencyCodes.USD, 100},
            {CurrencyCodes.RUB, 100},
            {CurrencyCodes.TMT, 100}
        };

        /// <summary>
        /// Gets printable amount
        /// </summary>
        /// <returns>Printable amount</returns>
        public double GetPrintableValue()
        {
            return (double) amount/(double) GetCurrencyCapacity();
        }

        /// <summary>
        /// Gets decimal value of the amount
        /// </summary>
        /// <returns></returns>
        public decimal ToDecimal()
        {
            decimal amountValue = amount;
            decimal capacity = GetCurrencyCapacity();
            return amountValue/capacity;
        }

        /// <summary>
        /// Creates a string of decimal value with currency precision
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A capacity of 100 gives a precision of 2, so an amount of 5 prints as "0.05".
            int precision = (int)Math.Log10(GetCurrencyCapacity());
            // Fixed separators make the output independent of culture: a dot is the decimal point
            // and there is no grouping, so 123456789 prints as "1234567.89".
            NumberFormatInfo formatter = new NumberFormatInfo
                                             {
                                                 NumberDecimalSeparator = ".",
                                                 CurrencyDecimalSeparator = ".",
                                                 CurrencyGroupSeparator = string.Empty,
                                                 NumberGroupSeparator = string.Empty
                                             };
            
            return ToDecimal().ToString("F" + precision, formatter);
        }

        public int GetCurrencyCapacity()
        {           
            // An unlisted code throws ApplicationException before the dictionary lookup happens.
            if(!Enum.IsDefined(typeof(CurrencyCodes), isoCode)) 
                throw new ApplicationException("Unknown ISO code [" + isoCode + "]");
            
            return CurrencyCapacities[(CurrencyCodes)isoCode];
        }

        public Money(int isoCode, long amount)
        {
            this.isoCode = isoCode;
            this.amount = amount;
        }

        public Money(CurrencyCodes isoCode, long amount)
        {
            this.isoCode = (int) isoCode;
            this.amount = amount;
        }

        public Money(uint isoCode, long amount)
        {
            this.isoCode = (int)isoCode;
            this.amount = amount;
        }

        /// <summary>
        /// Represents ISO-4217 three-digit currency codes.
        /// http://en.wikipedia.org/wiki/ISO_4217
        /// </summary>
        public enum CurrencyCodes
        {
            NULL = 0,
            AED = 784,
            GBP = 826,
            EUR = 978,
            RUR = 643,
            USD = 840,
            RUB = 810,
            TMT = 934
        }

        public override bool Equals(object obj)
        {
            if(!(obj is Money))
            {
                return false;
            }

            return ((Money) obj) == this;
        }

        public override int GetHashCode()
        {
            return string.Format("{0}|{1}", isoCode, amount).GetHashCode();
        }

        public static Money operator +(Money operand1, Money operand2)
        {
            if(operand1.IsNull())
            {
                // An empty operand (code 0, amount 0) returns the other side unchanged, so a sum
                // can start from default(Money).
                return operand2;
            }

            if(operand2.IsNull())
            {
                return operand1;
            }

            // An operand with code 0 and a non-zero amount passes the check, and the result takes
            // operand1's code, so (0, 50) + (643, 100) gives (0, 150).
            CheckIsoCodes(operand1, operand2);

            return new Money(operand1.isoCode, operand1.amount + operand2.amount);
        }

        public static Money operator -(Money operand1, Money operand2)
        {
            if(operand1.IsNull())
            {
                // Subtracting from an empty value negates the other amount and keeps its code, so
                // empty - (840, 300) gives (840, -300).
                return new Money(operand2.isoCode, (-1) * operand2.amount);
            }

            if(operand2.IsNull())
            {
                return operand1;
            }

            CheckIsoCodes(operand1, operand2);
            return new Money(operand1.isoCode, operand1.amount - operand2.amount);
        }

        public static bool operator <(Money operand1, Money operand2)
        {
            CheckIsoCodes(operand1, operand2);
            // Once the codes pass the check, only the amounts are compared, so an empty value
            // compares as zero.
            return operand1.amount < operand2.amount;
        }

        public static bool operator >(Money operand1, Money operand2)
        {
            CheckIsoCodes(operand1, operand2);
            return operand1.amount > operand2.amount;
        }

        public static Money operator *(Money operand1, double operand2)
        {
            // Multiplies in double and rounds to a whole minor unit with banker's rounding, so 5 *
            // 0.5 = 2.5 becomes 2.
            double calculateAmount = operand2*operand1.amount;
            return new Money(operand1.isoCode, (long)Math.Round(calculateAmount, 0));
        }

        public static Money operator *(double operand1, Money operand2)
        {
            return operand2*operand1;
        }

        public static CurrencyCodes[] GetSupportedCurrencies()
        {
            // Returns every enum value except NULL, ordered by numeric value as Enum.GetValues
            // returns them.
            return Enum.GetValues(typeof(CurrencyCodes))
                .OfType<CurrencyCodes>()
                .Where(x => x != CurrencyCodes.NULL)
                .ToArray();
        }

        private static void CheckIsoCodes(Money operand1, Money operand2)
        {
            // Throws only when both codes are non-zero and different; code 0 is accepted alongside
            // any currency.
            if (operand1.isoCode != operand2.isoCode && operand1.isoCode != 0 && operand2.isoCode != 0)
            {
                throw new InvalidOperationException("Операции над разными валютами запрещены: " +
                                                    "[сумма " + operand1.amount + "; валюта " + operand1.isoCode + "] и " +
                                                    "[сумма " + operand2.amount + "; валюта " + operand2.isoCode + "]");
            }
        }

        private bool IsNull()
        {
            // Both fields must be zero, so (643, 0) is not empty and still goes through the
            // currency check.
            return (isoCode == 0) && (amount == 0);
        }

        public bool IsZero()
        {
            // The currency is ignored, so any code with amount 0 counts as zero.
            return amount == 0;
        }
    }
}
