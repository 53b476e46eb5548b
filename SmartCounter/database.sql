CREATE TABLE IF NOT EXISTS Session (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    Text TEXT,
    Alphanumeric TEXT,
    AlphanumericIn TEXT,
    CheckinTime TEXT,
    ImagePlatePath TEXT,
    ImageFramePath TEXT,
    ImageTruckPath TEXT,
    Score REAL,
    CameraID TEXT,
    ProductName TEXT,
    CardID TEXT,
    Status TEXT,
    SentToSheet TEXT,
    SentToCloud TEXT,
    IsDeleted INTEGER NOT NULL DEFAULT 0
);
