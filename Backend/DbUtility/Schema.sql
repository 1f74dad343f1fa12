-- test1.db: one table per model with [Table]; SqlHelper runs this before its statements.
CREATE TABLE IF NOT EXISTS Phone_book (
    PeopleID INTEGER PRIMARY KEY AUTOINCREMENT,
    PhoneName TEXT, Mobile_number TEXT, Office_number TEXT, Relation TEXT, Company_Name TEXT,
    Company_web TEXT, Company_email TEXT, Birthday TEXT, Notes TEXT, IsSelected INTEGER
);
CREATE TABLE IF NOT EXISTS Call_history (
    CallID INTEGER PRIMARY KEY AUTOINCREMENT,
    Category TEXT, Number TEXT, Time TEXT, Talk_time TEXT
);
CREATE TABLE IF NOT EXISTS Recording (
    RecordID INTEGER PRIMARY KEY AUTOINCREMENT,
    RecordName TEXT, Number TEXT, Time TEXT, Duration TEXT, FilePath TEXT
);
CREATE TABLE IF NOT EXISTS Message (
    Messageid INTEGER PRIMARY KEY AUTOINCREMENT,
    Number TEXT, Content TEXT, Timestamp TEXT
);
CREATE TABLE IF NOT EXISTS Auto_Call (
    Au_Callid INTEGER PRIMARY KEY AUTOINCREMENT,
    Au_Number TEXT, Au_Notes TEXT, Au_Status TEXT, Au_Time TEXT, Au_Talktime TEXT, Au_Sound TEXT,
    Au_PhoneName TEXT, IsSelected INTEGER
);
CREATE TABLE IF NOT EXISTS Auto_Message (
    Au_MessageId INTEGER PRIMARY KEY AUTOINCREMENT,
    Au_Number TEXT, Au_Content TEXT, Au_Time TEXT, Au_PhoneName TEXT, IsSelected INTEGER
);
CREATE TABLE IF NOT EXISTS SIMdaily (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    sim_id INTEGER, outgoing_calls INTEGER, incoming_calls INTEGER, missed_calls INTEGER, total_calls INTEGER,
    stat_date TEXT, sim_number TEXT, total_seconds INTEGER, last_updated TEXT, IsSelected INTEGER
);
CREATE TABLE IF NOT EXISTS SIMinfo (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    iccid TEXT, sim_number TEXT, carrier TEXT, sim_total_time INTEGER, sim_total_calls INTEGER, IsSelected INTEGER
);
CREATE TABLE IF NOT EXISTS SIMmonthly (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    sim_id INTEGER, outgoing_calls INTEGER, incoming_calls INTEGER, missed_calls INTEGER, total_calls INTEGER,
    stat_month TEXT, sim_number TEXT, total_seconds INTEGER, last_updated TEXT, IsSelected INTEGER
);
