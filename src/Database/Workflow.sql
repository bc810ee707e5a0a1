CREATE TABLE TemplateContents (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Json TEXT
);

CREATE TABLE Templates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Guid TEXT,
    Revision INTEGER,
    Name TEXT,
    Enabled BOOLEAN,
    CreatedBy TEXT,
    Type TEXT,
    ContentId INTEGER REFERENCES TemplateContents(Id) ON DELETE CASCADE,
    OrganizationId INTEGER,
    SchemaVersion INTEGER,
    CreatedTime DATETIME
);
