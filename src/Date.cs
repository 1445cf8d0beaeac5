/*
 * Represents a calendar value that is either a year and month or a full year, month and day, with
 * ordering, stepping and conversion to and from text. Ordering and equality both go through
 * GetHashCode, which packs the fields into one yyyymmdd-style integer, so isBefore, isAfter,
 * Equals and CompareTo agree. next and previous step one month or one day depending on the kind,
 * and distance counts those steps. ToString writes the underscore form that fromFileName reads
 * back, and ForDisplay writes the form fromReadable parses. NOT_A_DATE is a shared sentinel that
 * Equals treats as equal to every Date.
 */
using System;

namespace JALTAVIK {
    class Date : IComparable {
        /// <summary>
        /// Built by the private constructor, which leaves dateType at its default YearMonth; its
        /// fields are -1, so its packed value is -10100 and isBefore reports it earlier than any
        /// date with a non-negative year.
        /// </summary>
        private static Date _NOT_A_DATE = new Date();
        public enum DateType { YearMonth, YearMonthDay };
        private int year;
        private int month;
        private int day;
        private DateType dateType;

        /// <summary>
        /// Checks month and day against the real calendar, so 2001-02-29 throws ArgumentException
        /// while 2004-02-29 is accepted; the year itself is not range-checked.
        /// </summary>
        public Date(int year, int month, int day) {
            dateType = DateType.YearMonthDay;
            if (month > 12 || month < 1) {
                throw new ArgumentException("Date(int, int, int): illegal month");
            }
            if (day > getLengthOfMonth(month, year) || day < 1) {
                throw new ArgumentException("Date(int, int, int): illegal day");
            }
            this.year = year;
            this.month = month;
            this.day = day;
        }

        /// <summary>
        /// Unlike the three-argument constructor this one checks nothing, so any month value is
        /// stored as given; day stays 0 and the Day property refuses to return it.
        /// </summary>
        public Date(int year, int month) {
            dateType = DateType.YearMonth;
            this.year = year;
            this.month = month;
        }

        private Date() {//to make the NOT_A_DATE Date
            year = -1;
            month = -1;
            day = -1;
        }

        public override string ToString() {
            if (dateType == DateType.YearMonth) {
                // Zero-padded and joined by underscores, e.g. 2004_03 or 2004_03_15, which is the
                // shape fromFileName splits apart.
                return pad(Year, 4) + "_" + pad(Month, 2);
            } else {
                return pad(Year, 4) + "_" + pad(Month, 2) + "_" + pad(Day, 2);
            }
        }

        /// <summary>
        /// Use this instead of ToString() when saving in spreadsheets
        /// </summary>
        /// <returns></returns>
        public string ToStringSpreadsheet() {
            if (dateType == DateType.YearMonth) {
                return pad(Year, 4) + "/" + pad(Month, 2);
            } else {
                return pad(Year, 4) + "/" + pad(Month, 2) + "/" + pad(Day, 2);
            }
        }

        public string ForDisplay {
            get {
                if (dateType == DateType.YearMonth) {
                    return MonthString + " " + Year;
                } else {
                    return MonthString + " " + Day + ", " + Year;
                }
            }
        }

        /// <summary>
        /// Counts next() steps from the earlier date to the later, so the unit is days for day
        /// dates and months for month dates; e.g. 2004_02_28 to 2004_03_01 gives 2 because 2004 has
        /// a February 29. Argument order does not matter and equal dates give 0.
        /// </summary>
        public int distance(Date date) {
            Date start, end;
            int dist = 0;
            if (this.isBefore(date)) {
                start = this;
                end = date;
            } else {
                start = date;
                end = this;
            }

            while (!start.Equals(end)) {
                start = start.next();
                dist++;
            }

            return dist;
        }

        public bool isAfter(Date date) {
            return this.GetHashCode() > date.GetHashCode();
        }

        public bool isBefore(Date date) {
            return this.GetHashCode() < date.GetHashCode();
        }

        /// <summary>
        /// Packs the fields as Year*10000 + Month*100 + Day, e.g. 2004-03-15 gives 20040315 and the
        /// month value 2004-03 gives 20040300. For validated dates the month and day slots cannot
        /// spill into the next one, so comparing these integers orders dates chronologically, and a
        /// month value sorts just before day 1 of that month.
        /// </summary>
        public override int GetHashCode() {
            if (dateType == DateType.YearMonth) {
                return Year * 10000 + Month * 100;
            } else {
                return Year * 10000 + Month * 100 + Day;
            }
        }

        /// <summary>
        /// Requires the exact runtime type Date. NOT_A_DATE, matched by reference, equals any Date;
        /// otherwise dates match when their packed values do, so a month value never equals a day
        /// value because a day is at least 1.
        /// </summary>
        public override bool Equals(object compare) {
            if (compare == null || !compare.GetType().Equals(this.GetType())) {
                return false;
            }

            Date d = (Date)compare;
            if (d == NOT_A_DATE || this == NOT_A_DATE) {
                return true;
            }
            return this.GetHashCode() == compare.GetHashCode();
        }

        /// <summary>
        /// Left-pads with zeros to at least length characters and never truncates: pad(7, 2) gives
        /// 07 and pad(2004, 2) stays 2004.
        /// </summary>
        public static string pad(int number, int length) {
            string toReturn = number.ToString();
            int padLength = length - toReturn.Length;
            for (int j = 0; j < padLength; j++) {
                toReturn = "0" + toReturn;
            }
            return toReturn;
        }

        public DateType TypeOfDate {
            get {
                return dateType;
            }
        }

        public int Day {
            get {
                if (dateType == DateType.YearMonth) {
                    throw new AccessViolationException("Date.Day: this instance does not contain a Day value");
                }
                return day;
            }
        }

        public int Month {
            get {
                return month;
            }
        }

        public int Year {
            get {
                return year;
            }
        }

        /// <summary>
        /// Returns a new Date of the same kind one step later. Month dates roll 12 over to 1 of the
        /// next year; day dates roll the last day of a month to day 1 of the next, and December 31
        /// reaches January 1 of the next year through the month 13 check.
        /// </summary>
        public Date next() {
            int year, month;
            if (this.dateType == DateType.YearMonth) {
                if (this.Month == 12) {
                    month = 1; 
                    year = this.Year + 1;
                } else {
                    month = this.Month + 1;
                    year = this.Year;
                }
                return new Date(year, month);
            } else {
                int nextDay;
                if (this.Day == getLengthOfMonth()) {
                    nextDay = 1;
                    month = this.Month + 1; 
                } else {
                    nextDay = this.Day + 1;
                    month = this.Month;
                }

                if (month == 13) {
                    month = 1;
                    year = this.Year + 1;
                } else {
                    year = this.Year;
                }
                return new Date(year, month, nextDay);
            }
        }

        public Date previous() {
            int year, month;
            if (this.dateType == DateType.YearMonth) {
                if (this.Month == 1) {
                    month = 12;
                    year = this.Year - 1;
                } else {
                    month = this.Month - 1;
                    year = this.Year;
                }
                return new Date(year, month);
            } else {
                int nextDay;
                // (month + 10) % 12 + 1 is the preceding month number: March gives 13 % 12 + 1 = 2
                // and January gives 11 + 1 = 12. The current year is passed even for January,
                // which gives the same result because December always has 31 days.
                int previousMonthLength = getLengthOfMonth((this.month + 10) % 12 + 1, this.year);
                if (this.Day == 1) {
                    nextDay = previousMonthLength;
                    month = this.Month - 1;
                } else {
                    nextDay = this.Day - 1;
                    month = this.Month;
                }

                if (month == 0) {
                    month = 12;
                    year = this.Year - 1;
                } else {
                    year = this.Year;
                }
                return new Date(year, month, nextDay);
            }
        }

        public string MonthString {
            get {
                switch (Month) {
                    case 1:
                        return "January";
                    case 2:
                        return "February";
                    case 3:
                        return "March";
                    case 4:
                        return "April";
                    case 5:
                        return "May";
                    case 6:
                        return "June";
                    case 7:
                        return "July";
                    case 8:
                        return "August";
                    case 9:
                        return "September";
                    case 10:
                        return "October";
                    case 11:
                        return "November";
                    case 12:
                        return "December";
                    default:
                        // Out-of-range months, such as the -1 held by NOT_A_DATE, give an empty
                        // name.
                        return "";
                }
            }
        }

        public static Date NOT_A_DATE {
            get {
                return _NOT_A_DATE;
            }
        }

        public int getLengthOfMonth() {
            return getLengthOfMonth(Month, Year);
        }

        /// <summary>
        /// February has 29 days when the year divides by 4, except century years not divisible by
        /// 400, so 1900 gives 28 and 2000 gives 29. Months outside 1 to 12 throw.
        /// </summary>
        public static int getLengthOfMonth(int month, int year) {
            switch (month) {
                case 1:
                    return 31;
                case 2:
                    if (year % 4 == 0) {
                        //it's a leap year
                        if (year % 100 == 0 && year % 400 != 0) {
                            return 28;
                        }
                        return 29;
                    }
                    return 28;
                case 3:
                    return 31;
                case 4:
                    return 30;
                case 5:
                    return 31;
                case 6:
                    return 30;
                case 7:
                    return 31;
                case 8:
                    return 31;
                case 9:
                    return 30;
                case 10:
                    return 31;
                case 11:
                    return 30;
                case 12:
                    return 31;
                default:
                    throw new ArgumentException("Date.getLengthOfMonth(int, int): month is invalid");
            }
        }

        /// <summary>
        /// Case-insensitive match on the first three letters, so Sept, SEPTEMBER and sep all give
        /// 9; anything else throws ArgumentException.
        /// </summary>
        public static int getMonthIndex(string month) {
            month = month.ToLower();
            if (month.StartsWith("jan")) {
                return 1;
            } else if (month.StartsWith("feb")) {
                return 2;
            } else if (month.StartsWith("mar")) {
                return 3;
            } else if (month.StartsWith("apr")) {
                return 4;
            } else if (month.StartsWith("may")) {
                return 5;
            } else if (month.StartsWith("jun")) {
                return 6;
            } else if (month.StartsWith("jul")) {
                return 7;
            } else if (month.StartsWith("aug")) {
                return 8;
            } else if (month.StartsWith("sep")) {
                return 9;
            } else if (month.StartsWith("oct")) {
                return 10;
            } else if (month.StartsWith("nov")) {
                return 11;
            } else if (month.StartsWith("dec")) {
                return 12;
            }
            throw new ArgumentException("getMonthIndex(string month): unrecognized month");
        }

        /// <summary>
        /// Takes the text after the last backslash and before the first period, then splits on
        /// underscores: C:\maps\2004_03_15.asc gives 2004-03-15 and 2004_03.asc gives a month date.
        /// A missing or unparsable year or month returns null and parts after the third are
        /// ignored, but an invalid day or month in a three-part name throws ArgumentException
        /// because that constructor call sits outside the try.
        /// </summary>
        public static Date fromFileName(string fileName) {
            char[] backslash = {'\\'};
            char[] underscore = {'_'};
            char[] period = {'.'};
            string[] pathFolders;
            if (fileName.Contains("\\")) {
                pathFolders = fileName.Split(backslash);
                fileName = pathFolders[pathFolders.Length - 1];
            }
            fileName = fileName.Split(period)[0];
            string[] dateParts = fileName.Split(underscore);
            int year, month, day;
            try {
                year = int.Parse(dateParts[0]);
                month = int.Parse(dateParts[1]);
                if (dateParts.Length == 2) {
                    return new Date(year, month);
                }
                day = int.Parse(dateParts[2]);
            } catch {
                return null;
            }
            return new Date(year, month, day);
        }

        /// <summary>
        /// Null and non-Date objects sort below this date; dates equal under Equals, including
        /// anything against NOT_A_DATE, give 0, and the rest are ordered by their packed values.
        /// </summary>
        int IComparable.CompareTo(object obj) {//the function used to sort dates
            if (obj == null) {
                return 1;
            }
            if (obj.GetType() != this.GetType()) {
                return 1;
            }
            if (this.Equals(obj)) {
                return 0;
            }
            
            Date d = (Date)obj;
            if (this.isAfter(d)) {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Splits on spaces and commas with empty pieces dropped, expecting month name, day, year
        /// as in March 15, 2004. A missing or unparsable part becomes ArgumentException, and so
        /// does a day that does not exist in that month.
        /// </summary>
        public static Date fromReadable(string readable) {
            char[] splitter = new [] { ' ', ',' };
            string[] split = readable.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            int year, month, day;
            try {
                year = int.Parse(split[2]);
                month = getMonthIndex(split[0]);
                day = int.Parse(split[1]);
            } catch {
                throw new ArgumentException("unrecognized date format");
            }
            return new Date(year, month, day);
        }
    }
}
