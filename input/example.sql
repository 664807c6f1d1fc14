-- Example data for the SQL Server stand-in: one table for each report in Settings.xml.
CREATE TABLE FtBuhExtract (Department TEXT, email TEXT, Project TEXT, Name TEXT, PM_Name TEXT,
    CustBUMinMultiplier REAL, CustFTProjectMultiplier REAL, CustContractValue INTEGER, CustFTDirectLabor INTEGER,
    CustPlanningRate REAL, CustFTPlannedHoursHrs INTEGER, CustPreviousTaskLevelEstimatedCompletionDate TEXT,
    CustPreviousEstimatedHourstoComplete INTEGER, CustFTPreviousEstimatedHoursRequired INTEGER,
    CustTotalHoursExpendedToDate INTEGER, CustCurrentTotalCosttoDate INTEGER, CustCurrentAvgRate REAL,
    CustCurrentEstimatedHourstoComplete INTEGER, CustEstimatedCosttoCompleteinDollars INTEGER,
    CustCurrentTaskLevelEstimatedCompletionDate TEXT, CustTotalProjectedHours INTEGER, CustPercentageCompletedHours REAL,
    CustTotalDirectLabortoComplete INTEGER, CustFTProjectedMultiplier REAL, CustDirectLaborVariance REAL,
    CustFTPreviousTimesheetHoursBook INTEGER);
INSERT INTO FtBuhExtract VALUES
    ('MEP', 'mep.head@company.example', '1001.00', 'Harbor Pump Station', 'Avery, Jordan', 2.8, 3.1, 250000, 60000, 95.5, 900, '2027-03-31', 300, 320, 610, 58000, 95.1, 290, 27600, '2027-04-30', 900, 67.8, 2000, 3.0, -3.3, 40),
    ('MEP', 'mep.head@company.example', '1002.00', 'Library HVAC Upgrade', 'Blake, Morgan', 2.9, 3.0, 120000, 30000, 88.0, 400, '2027-01-15', 120, 100, 280, 24600, 87.9, 110, 9700, '2027-02-15', 390, 71.8, 1000, 3.2, 2.5, 16),
    ('Env', 'env.head@company.example', '2001.00', 'River Bank Survey', 'Casey, Riley', 3.0, 3.3, 90000, 20000, 80.0, 250, '2027-05-01', 90, 95, 160, 12800, 80.0, 90, 7200, '2027-05-20', 250, 64.0, 500, 3.4, 1.2, 24),
    ('Env', 'env.head@company.example', '2002.00', 'Wetland Permit', 'Drew, Taylor', 2.7, 2.9, 60000, 15000, 75.0, 200, '2027-02-28', 60, 70, 150, 11250, 75.0, 60, 4500, '2027-03-10', 210, 71.4, 300, 2.8, -1.5, 8);

CREATE TABLE FullWip (RowId INTEGER, Department TEXT, ProjectMgr TEXT, email TEXT, Project TEXT, Client TEXT,
    "Project Name" TEXT, "Contract Amount" INTEGER, CyritoBilledFee INTEGER, "WIP Amount" INTEGER, "WIP Amount60" INTEGER,
    "WIP Days Unbilled60" INTEGER, "Last Billed" TEXT, Comments TEXT, "AR Total" INTEGER, "0-30" INTEGER, "31-60" INTEGER,
    "61-90" INTEGER, "91-120" INTEGER, "Over 120" INTEGER);
INSERT INTO FullWip VALUES
    (11, 'MEP', 'Blake, Morgan', 'pm.blake@company.example', '1002.00', 'City Library', 'Library HVAC Upgrade', 120000, 45000, 8000, 3000, 75, '2026-10-31', '', 9000, 4000, 3000, 0, 2000, 0),
    (12, 'MEP', 'Avery, Jordan', 'pm.avery@company.example', '1001.00', 'Port Authority', 'Harbor Pump Station', 250000, 90000, 12000, 5000, 95, '2026-09-30', 'Invoice sent', 15000, 5000, 2000, 1000, 3000, 4000),
    (13, NULL, 'Moss, Robin', 'pm.moss@company.example', '1003.00', 'Harbor Authority', 'Dock Lighting', 40000, 10000, 1000, 0, 0, '2026-11-30', '', 1000, 1000, 0, 0, 0, 0),
    (21, 'Env', 'Casey, Riley', 'pm.casey@company.example', '2001.00', 'County Parks', 'River Bank Survey', 90000, 30000, 4000, 1000, 65, '2026-11-15', '', 6000, 3000, 1000, 1000, 0, 1000),
    (22, 'Env', 'Drew, Taylor', 'pm.drew@company.example', '2002.00', 'State DOT', 'Wetland Permit', 60000, 20000, 2500, 0, 0, '2026-12-01', '', 2000, 2000, 0, 0, 0, 0),
    (51, 'Water', 'North, Dana', 'pm.north@company.example', '5001.00', 'Town Utilities', 'Reservoir Intake', 70000, 25000, 3000, 1500, 70, '2026-10-15', '', 2500, 1000, 0, 0, 1500, 0);

CREATE TABLE WipArReportAhoc AS SELECT * FROM FullWip;

CREATE TABLE BuhFriOnlyWip (RowId INTEGER, Department TEXT, ProjectMgr TEXT, email TEXT, Project TEXT,
    "Project Name" TEXT, "WIP Amount" INTEGER, "WIP Amount60" INTEGER, "WIP Days Unbilled60" INTEGER, "61-90" INTEGER,
    Comments TEXT, "91-120" INTEGER, "Over 120" INTEGER);
INSERT INTO BuhFriOnlyWip VALUES
    (31, 'Survey', 'Evans, Quinn', 'pm.evans@company.example', '3001.00', 'Boundary Survey', 7000, 2000, 70, 500, '', 1500, 0),
    (32, 'Survey', 'Fox, Jamie', 'pm.fox@company.example', '3002.00', 'Topographic Map', 3000, 0, 0, 0, '', 0, 700),
    (33, NULL, 'Moss, Robin', 'pm.moss@company.example', '3003.00', 'Fence Line Check', 1200, 0, 0, 0, '', 0, 0),
    (41, 'CM', 'Gray, Parker', 'pm.gray@company.example', '4001.00', 'School Renovation', 16000, 6000, 80, 1000, 'Disputed', 2500, 3500),
    (42, 'CM', 'Hill, Rowan', 'pm.hill@company.example', '4002.00', 'Transit Garage', 5000, 1000, 61, 0, '', 0, 0);

CREATE TABLE EprHr (Department TEXT, code TEXT, Level INTEGER, Name TEXT, Title TEXT, Location TEXT, Status TEXT,
    Rating REAL, "Goals Met" INTEGER, Attendance INTEGER, "Training Score" INTEGER, "Peer Score" INTEGER,
    "Hours Worked" INTEGER, "Overtime Hours" INTEGER, "Training Hours" INTEGER);
INSERT INTO EprHr VALUES
    ('CM', 'CM01', 2, 'Ives, Sam', 'Inspector', 'Boston', 'Active', 4.5, 8, 98, 85, 90, 1800, 120, 40),
    ('CM', 'CM02', 1, 'Jones, Lee', 'Manager', 'Boston', 'Active', 3.5, 6, 94, 75, 80, 1900, 60, 24),
    ('Survey', 'SV01', 3, 'Kim, Alex', 'Technician', 'Albany', 'Active', 4.0, 7, 96, 90, 70, 1700, 30, 16),
    ('Survey', 'SV01', 1, 'Lane, Chris', 'Chief', 'Albany', 'Leave', 3.0, 5, 90, 70, 60, 1500, 0, 8);
