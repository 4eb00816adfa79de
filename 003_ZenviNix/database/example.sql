-- Example contents of a drive database: its name and two document profiles.
INSERT INTO drive (name) VALUES (:'drive');
INSERT INTO document_profile (id, name) VALUES (1, 'Correspondence'), (2, 'Invoices');
