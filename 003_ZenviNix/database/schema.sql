-- The BCMax drive database as the Outlook add-in's connector uses it (PostgreSQL).
CREATE TABLE IF NOT EXISTS drive (name text NOT NULL);
CREATE TABLE IF NOT EXISTS document_profile (id bigint PRIMARY KEY, name text NOT NULL);
CREATE TABLE IF NOT EXISTS email (
    id serial PRIMARY KEY,
    subject text,
    sender text,
    recipients text,
    sent timestamp,
    prepared timestamp NOT NULL DEFAULT now());
CREATE TABLE IF NOT EXISTS document (
    id serial PRIMARY KEY,
    email_id integer NOT NULL REFERENCES email (id),
    profile_id bigint NOT NULL,
    options integer NOT NULL,
    file_name text NOT NULL,
    content bytea NOT NULL,
    is_mail_item boolean NOT NULL,
    full_text text,
    parent_id integer REFERENCES document (id));
CREATE TABLE IF NOT EXISTS log (
    id serial PRIMARY KEY,
    level text NOT NULL,
    message text,
    logged timestamp NOT NULL DEFAULT now());
